// Stand-in for the UnityMainThreadDispatcher package: runs queued actions on the main thread in Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PimDeWitte.UnityMainThreadDispatcher
{
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        static readonly Queue<Action> s_Queue = new Queue<Action>();
        static UnityMainThreadDispatcher s_Instance;

        public static UnityMainThreadDispatcher Instance()
        {
            if (s_Instance == null) throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added it to your scene.");
            return s_Instance;
        }

        public void Enqueue(Action action)
        {
            lock (s_Queue) s_Queue.Enqueue(action);
        }


        void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        void Update()
        {
            while (true)
            {
                Action next;
                lock (s_Queue)
                {
                    if (s_Queue.Count == 0) return;
                    next = s_Queue.Dequeue();
                }
                // In this stub an action's exception is logged and the loop goes on; in the
                // package, an exception from an action leaves Update.
                try { next(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        void OnDestroy()
        {
            if (s_Instance == (object)this) s_Instance = null;
        }
    }
}
