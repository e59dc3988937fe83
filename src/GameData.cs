/*
 * Caches one JSON payload fetched from GameSparks through a LogEventRequest with the given event
 * key. RequestData registers one-shot callbacks: while the data is dirty it starts a single load
 * and lets later callers wait for it, and once clean it hands out the cached value at once. A
 * successful response is parsed with JsonUtility into T, passed to the default callback, stored,
 * marked clean and published to every waiting callback, after which the list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;

public class GameData<T> {

    public string eventKey;

    private T data;

    //status regarding fetching data
    private bool dirty;
    private bool waitingForResponse;

    public delegate void DataCallback(T data);
    private DataCallback defaultCallback;

    List<DataCallback> dataListeners;

    public GameData(string eventKey)
    {
        this.dataListeners = new List<DataCallback>();
        this.eventKey = eventKey;
        this.ResetData();
    }

    /// <summary>
    /// Forces the next request to refetch; the cached value and waiting callbacks are kept.
    /// </summary>
    public void ResetData()
    {
        this.dirty = true;
        this.waitingForResponse = false;
    }

    public void RequestData(DataCallback callback)
    {
        this.dataListeners.Add(callback);
        this.RequestData();
    }

    public void RequestData()
    {
        if (this.dirty)
        {
            if (!this.waitingForResponse)
            {
                this.waitingForResponse = true;
                LoadData();
            }//otherwise the data load is already in progress
        }
        else
        {
            this.PublishData();
        }
    }

    private void LoadData()
    {
        new LogEventRequest().SetEventKey(this.eventKey).Send((response) => {

            if (!response.HasErrors)
            {

                string jsonString = response.ScriptData.JSON;
                T data = JsonUtility.FromJson<T>(jsonString);
                // The default callback sees the new data while Data still returns the previous
                // value.
                if(this.defaultCallback != null)
                {
                    this.defaultCallback(data);
                }
                this.data = data;

                this.dirty = false;
                this.PublishData();
            }
            else
            {
                Debug.Log("There are errors ");
                // On error the callbacks stay registered and are served by the next successful
                // load.
                this.waitingForResponse = false;
            }
        });
    }

    private void PublishData()
    {
        this.waitingForResponse = false;
        foreach (DataCallback dataCallback in this.dataListeners)
            dataCallback(this.data);
        // Each registration fires once; later requests must register again.
        this.dataListeners = new List<DataCallback>();
    }

    public DataCallback DefaultCallback
    {
        get
        {
            return defaultCallback;
        }

        set
        {
            defaultCallback = value;
        }
    }

    public bool Dirty
    {
        get
        {
            return dirty;
        }

        set
        {
            dirty = value;
        }
    }

    public bool WaitingForResponse
    {
        get
        {
            return waitingForResponse;
        }

        set
        {
            waitingForResponse = value;
        }
    }

    public T Data
    {
        get
        {
            return data;
        }

        set
        {
            data = value;
        }
    }
}
