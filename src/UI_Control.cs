/*
 * Button_Exit hides this panel by deactivating its GameObject.
 */
using UnityEngine;

public class UI_Control : MonoBehaviour
{
    public void Button_Exit()
    {
        gameObject.SetActive(false);
    }
}
