/*
 * Keeps a rolling chat log shown in a UI Text. The server calls CallRpcAddMessage, which writes
 * the string and sends it as RpcAddMessage. The static constructor registers
 * InvokeRpcRpcAddMessage, so each client reads the string back, plays a message sound and appends
 * it through WriteMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using Mirror;


public class ChatManagerScript : NetworkBehaviour {



    List<string> chatStrings = new List<string>();
    
    /// <summary>
    /// Once the list exceeds this size, the oldest entry is dropped: with 25, the 26th message
    /// removes the first.
    /// </summary>
    [SerializeField] private int maximumAmountOfMsgs = 25;



    [SerializeField] private Text ChatText;
    [SerializeField] private float RemoveMessageTime = 20;

    // Holds the player's source
    AudioSource localAudioSrc;

    [Mirror.ClientRpc]
    public void RpcAddMessage(string text)
    {
        var messageSound = Resources.Load("chatMessage") as AudioClip;
        localAudioSrc.PlayOneShot(messageSound);

        WriteMessage(text);
	}

	// Use this for initialization
	void Start ()
    {
		// RpcAddMessage plays through the source created here.
		localAudioSrc = this.gameObject.AddComponent<AudioSource>();
		localAudioSrc.volume = 0.6f;
    }


    public void WriteMessage(string text)
    {
        // The whole text is rebuilt from the list each time, so trimmed messages vanish from the
        // display.
        ChatText.text = "";

        chatStrings.Add(text);

        if (chatStrings.Count > maximumAmountOfMsgs)
        {
            chatStrings.RemoveAt(0);
        }

        foreach (string message in chatStrings)
        {
            ChatText.text += message + System.Environment.NewLine;
        }

    }

    // Update is called once per frame
    void Update ()
    {

	}

    /// <summary>
    /// Disabling wipes both the stored history and the visible text.
    /// </summary>
    private void OnDisable()
    {
        chatStrings.Clear();
        ChatText.text = "";
    }

    static ChatManagerScript()
    {
        RegisterRpcDelegate(typeof(ChatManagerScript), "RpcAddMessage", InvokeRpcRpcAddMessage);
    }

    protected static void InvokeRpcRpcAddMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddMessage called on server.");
        }
        else
        {
            ((ChatManagerScript)obj).RpcAddMessage(reader.ReadString());
        }
    }

    public void CallRpcAddMessage(string text)
    {
        NetworkWriter writer = NetworkWriterPool.GetWriter();
        writer.Write(text);
        // Sends the string as RpcAddMessage to clients.
        SendRPCInternal(typeof(ChatManagerScript), "RpcAddMessage", writer, 0);
    }
}
