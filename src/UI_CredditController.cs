/*
 * Scrolls a scrollbar from 1 toward 0 while active and restarts at 1 on every enable; Button_Exit
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CredditController : MonoBehaviour
{
    [SerializeField]
    private Scrollbar scrollbar;
    [SerializeField]
    private float speed;
    private void OnEnable()
    {
        scrollbar.value = 1f;
    }
    void Update()
    {
        if(scrollbar.value > 0)
        {
            // Clamp01 caps one frame's step at 1.
            scrollbar.value -= Mathf.Clamp01(Time.deltaTime * speed);
        }
    }
    public void Button_Exit()
    {
        gameObject.SetActive(false);
    }
}
