using UnityEngine;
using System;

//This class bears no function and does exactly nothing other than aiding the developer in the editor
public class SMB_Comment : StateMachineBehaviour {
    public string author;
    public string date;
    [TextArea(7, 5)]
    public string message;

    /// <summary>
    /// Fills author and date when the component is added or reset in the editor.
    /// </summary>
    void Reset(){
        author = Environment.UserName;
        date = DateTime.Today.ToLongDateString();
    }

}
