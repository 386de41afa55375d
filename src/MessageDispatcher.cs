using System;
using System.Collections;
using UnityEngine;

public class MessageDispatcher {
    
    public class Message {
        public string name;
        private readonly object data_;
        private readonly GameObject sender_;

        public Message(GameObject aSender, string aName) {
            name = aName;
            data_ = null;
            sender_ = aSender;
        }

        public Message(GameObject aSender, string aName, object aData) {
            name = aName;
            data_ = aData;
            sender_ = aSender;
        }

        public object data {
            get { return data_; }
        }

        public GameObject sender {
            get { return sender_; }
        }
    }
    
    private static MessageDispatcher instance;

    private Hashtable messages = new Hashtable();

    public static MessageDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MessageDispatcher();
            }
            return instance;
        }
    }

    /// <summary>
    /// Attachs a new observer to the Messenger.
    /// </summary>
    /// <param name="observer"> The observer object.  </param>
    /// <param name="name"> The name of the message to register. </param>
    public void AddObserver(GameObject observer, string name) {
        AddObserver(observer, name, null);
    }

    /// <summary>
    /// Attachs a new observer to the Messenger.
    /// </summary>
    /// <param name="observer"> The observer object.  </param>
    /// <param name="name"> The name of the message to register. </param>
    /// <param name="sender"> The object that is broadcasting. </param>
    public void AddObserver(GameObject observer, string name, GameObject sender) {
        if (string.IsNullOrEmpty(name)) {
            Debug.Log("Null name specified for notification in AddObserver.");
            return;
        }
        if (!messages.Contains(name)) {
            messages[name] = new ArrayList();
        }

        ArrayList notifyList = (ArrayList)messages[name];
        if (!notifyList.Contains(observer)) {
            notifyList.Add(observer);
        }
    }

    /// <summary>
    /// Removes an observer from the Messenger.
    /// </summary>
    /// <param name="observer"> Observer. </param>
    /// <param name="name"> Name. </param>
    public void RemoveObserver(GameObject observer, string name) {
        ArrayList notifyList = (ArrayList)messages[name];
        if (notifyList != null) {
            if (notifyList.Contains(observer)) {
                notifyList.Remove(observer);
            }
            if (notifyList.Count == 0) {
                messages.Remove(name);
            }
        }
    }

    public bool HasObserver(string messageName) {
        ArrayList notifyList = (ArrayList)messages[messageName];
        return notifyList != null;
    }

    public void PostMessage(string aName) {
        PostMessage(null, aName, null);
    }

    public void PostMessage(string aName, object aData) {
        PostMessage(null, aName, aData);
    }

    public void PostMessage(GameObject aSender, string aName) {
        PostMessage(aSender, aName, null);
    }

    public void PostMessage(GameObject aSender, string aName, object aData) {
        PostMessage(new Message(aSender, aName, aData));
    }

    /// <summary>
    /// Invokes the message specified in passed parameter.
    /// </summary>
    /// <param name="aMessage">Message to invoke</param>
    public void PostMessage(Message aMessage) {
        if (string.IsNullOrEmpty(aMessage.name)) {
            Debug.Log("Null name sent to PostMessage.");
            return;
        }

        ArrayList notifyList = (ArrayList)messages[aMessage.name];
        if (notifyList == null) {
            Debug.Log("Notify list not found in PostMessage " + aMessage.name);
            return;
        }

        ArrayList removeList = new ArrayList();
        foreach (GameObject observer in new ArrayList(notifyList)) {
            if (!observer) {
                removeList.Add(observer);
            } else {
                observer.SendMessage(aMessage.name, aMessage, SendMessageOptions.DontRequireReceiver);
            }
        }

        foreach (GameObject go in removeList) {
            notifyList.Remove(go);
        }
    }
}
