/*
 * Data holders for status messages: socialNetworkStatusMessages pairs a Facebook text with a
 * Twitter text, and statusMessagesGroup keeps those pairs in the order addMessage receives them,
 * which is the order getMessage indexes.
 */
using System.Collections.Generic;

public class socialNetworkStatusMessages
{
    public string facebookStatus;
    public string twitterStatus;
}

public class statusMessagesGroup
{
    public statusMessagesGroup()
    {
        // Created here, so a new group starts with an empty list rather than null.
        messages= new List<socialNetworkStatusMessages>();
    }

    public void addMessage(string facebookMessage, string twitterMessage)
    {
		socialNetworkStatusMessages socialNetworkmessage = new socialNetworkStatusMessages();
		socialNetworkmessage.facebookStatus = facebookMessage;
        socialNetworkmessage.twitterStatus = twitterMessage;

        messages.Add(socialNetworkmessage);
    }
    public List<socialNetworkStatusMessages> messages;
}
