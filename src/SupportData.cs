/*
 * Serializable holders for support content. FAQ data is kept as parallel lists of category titles,
 * counts, titles and answers. A ticket carries an ID, status, a last-message time and its
 * messages, each flagged by isCust. FAQDataDownload and InitialSupportData wrap these under
 * faqData and ticketData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;
using SimpleJSON;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

[Serializable]
public class FAQData
{
    /// <summary>
    /// The lists start empty, so a newly made object never holds a null list.
    /// </summary>
    public List<string> catTitle = new List<string>();
    public List<int> catCnt = new List<int>();
    public List<string> title = new List<string>();
    public List<string> answer = new List<string>();
}

public class FAQDataDownload
{
    public FAQData faqData;
}

//object types
[Serializable]
public class SupportMessage
{
    public bool isCust;
    public string message;
    public int timestamp;
}

[Serializable]
public class TicketData
{
    public int debug;
    public int ticketID;
    public int lastMessageTime;
    public int status;
    /// <summary>
    /// Starts empty, so a ticket built without messages has a count of zero rather than null.
    /// </summary>
    public List<SupportMessage> messages = new List<SupportMessage>();
}

[Serializable]
public class InitialSupportData
{
    public TicketData ticketData;
}
