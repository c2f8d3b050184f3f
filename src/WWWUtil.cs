/*
 * Holds one WWW request: WaitWWWisDone creates it at once and returns it without waiting, Error
 * reads its error, and DisposeWWW releases it. Reading Error before a request exists throws
 * because www is null.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class WWWUtil {
  public WWW www;

  private bool timeoutReached;

  private string coroutineName;

  public string Error {
    get{
        return www.error;
    }
  }

  public WWW WaitWWWisDone (string coroutineName, string url, byte[] data, Dictionary<string,string> headers) {
    
    this.coroutineName = coroutineName;
    www = new WWW (url, data, headers);
    return www;
  }

  public WWW WaitWWWisDone (string coroutineName, string url, Dictionary<string,string> headers) {
    return WaitWWWisDone (coroutineName, url, null, headers);
  }


  public void DisposeWWW() {
    try {
      if (www != null) {
        www.Dispose ();
      }
    } catch (NullReferenceException) {
      
    }    
  }

  
}
