/*
 * Wraps roster commands in a typed, timestamped JSON envelope and sends them through the xmpp
 * component. On receipt it unwraps them, drops stale ones and raises events, while messages
 * without a type pass through as plain roster messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommandManager : MonoBehaviour 
{
    public DateTime lastDate;
    static xmpp XMPP;
    static Dictionary<string, int> ht;

    public static void SendRosterCommand(string userID, string commandName, object commandValue)
    {
        DC_RosterCommand c = new DC_RosterCommand();
        c.name = commandName;
        c.value = commandValue;

        DC_Command command = new DC_Command();
        command.type = "roster_command";
        command.value = c;
        command.date = DateTime.Now;

        // XMPP is assigned in Awake, so this static call needs a CommandManager to have woken
        // first.
        XMPP.Send(userID, DataClass.ToJson(command));
    }

    void Awake()
    {
        XMPP = GetComponent<xmpp>();
        EventDispatcher.Add(EventName.RosterReceiveCommand, RosterReceiveCommand);
    }

    void RosterReceiveCommand(object[] args) 
    {
        string userID = (string)args[0];
        string json = (string)args[1];

        DC_Command command = DataClass.ToObject<DC_Command>(json);
        if (command == null) return;
        // JSON that parses but has no type is forwarded as an ordinary message.
        if (command.type == null) {
            EventDispatcher.SendEvent(EventName.RosterReceiveMessage, userID, json);
            return;
        }

        // A command older than the last accepted one is dropped; an equal timestamp still passes.
        if (lastDate > command.date) return;
        lastDate = command.date;

        // The value is reserialized so it can be parsed again as the type matching command.type.
        json = DataClass.ToJson(command.value);

        switch(command.type) 
        {
            case "roster_command":
                Parse_RosterCommand(json);
                break;
        }
    }

    void Parse_RosterCommand(string json)
    {
        DC_RosterCommand data = DataClass.ToObject<DC_RosterCommand>(json);
        DebugLog.Write(data.name + " " + data.value);

        // Only "friends_changed" raises an event; any other name is only logged.
        if (data.name =="friends_changed")
        {
            EventDispatcher.SendEvent(EventName.UpdateFriends);
        }
    }
}

public class DC_Command
{
    public string type;
    public DateTime date;
    public object value;
}

public class DC_RosterCommand
{
    public string name;
    public object value;
}
