/*
 * Shows a popup that hides itself after three seconds or on any key press. Deactivation stops the
 * running coroutine, so each re-enable starts a fresh three-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Popup_InRenovation : MonoBehaviour
{
    
    private void OnEnable() {
        StartCoroutine(AwaitAndExit());
    }

    // 어떤 버튼이던 누르면 꺼짐
    private void Update() {
        if(Input.anyKeyDown) {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator AwaitAndExit() {
        yield return new WaitForSeconds(3f);

        gameObject.SetActive(false);
    }
}
