/*
 * Quits the application when ExitAppication is called, for example from a UI button.
 */
using UnityEngine;

public class ExitApp : MonoBehaviour
{
    public void ExitAppication()
    {
        Application.Quit();
    }
}
