/*
 * The callback AjaxRequest.Post calls with the finished web request.
 */
using UnityEngine.Networking;

public delegate void AjaxRequestWWWCallback(UnityWebRequest response);
