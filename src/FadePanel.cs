/*
 * Full-screen black panel for scene changes; it fades through the base panel at alpha speed 1, and
 * hiding it also eases Time.timeScale from 0 back to 1 over one unscaled second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FadePanel : BasePanel
{
    protected override void Awake()
    {
        base.Awake();
        alphaSpeed = 1.0f; // 修改渐变速度
       
    }

    public override void Init()
    {

    }

    public override void HideMe(UnityEngine.Events.UnityAction callBack)
    {
        base.HideMe(callBack);
        Debug.Log("时间为1");
        StartCoroutine(SlowUpCoroutine());
    }


    IEnumerator SlowUpCoroutine()
    {
        float t =0;
        while(t < 1)
        {
            // Unscaled delta is required here: with timeScale at 0 the scaled delta would be 0 and
            // the loop would never finish.
            t += Time.unscaledDeltaTime/1f;
            Time.timeScale = Mathf.Lerp(0,1,t);
            yield return null;
        }
        Time.timeScale = 1;
    }
    
}
