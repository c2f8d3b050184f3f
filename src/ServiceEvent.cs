/*
 * Carries one service event: its type, an untyped payload and a failure flag.
 */
using UnityEngine;

public class ServiceEvent
{
    public ServicesManager.ServiceEventType ServiceEventType
    {
        get;
        set;
    }

    public object dataObj
    {
        get;
        set;
    }

    public bool isFailure
    {
        get;
        set;
    }


}
