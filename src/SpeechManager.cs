/*
 * Hands out pooled speech balloon widgets. Start builds a pool from the prefab; StartNewSpeech
 * pops a widget, parents it under this object at unit scale, mirrors the default offset for
 * inverted balloon types and starts the speech on it. The manager is registered with ObjectTracker
 * between Awake and OnDestroy.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SpeechManager : MonoBehaviour
{
    public GameObject speechWidgetPrefab = null;

    private GameObjectPool speechWidgetPool = null;
    /// <summary>
    /// Offset from the speaker's transform; inverted types negate x, so (3, 12) becomes (-3, 12).
    /// </summary>
    public Vector2 defaultSpeechOffset = new Vector2(3.0f, 12.0f);

    //-----------------------------------------------------------
    private void Awake()
    {
        ObjectTracker.RegisterObject<SpeechManager>(this);
    }

    //-----------------------------------------------------------
    private void OnDestroy()
    {
        ObjectTracker.UnregisterObject<SpeechManager>(this);
    }

    //-----------------------------------------------------------
    private void Start()
    {
        // Start must run before StartNewSpeech, which pops from this pool.
        speechWidgetPool = new GameObjectPool(speechWidgetPrefab, 4, 4);
    }

    //-----------------------------------------------------------
    private void Update()
    {
    }

    //-----------------------------------------------------------
    public void StartNewSpeech(string text, Transform attachedTo, SpeechBalloonType balloonType, SpeechFinishedDelegate finishCallback)
    {
        GameObject widgetObject = speechWidgetPool.Pop();

        widgetObject.transform.parent = transform;
        // Scale is reset after reparenting to this object.
        widgetObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        SpeechWidget widget = widgetObject.GetComponent<SpeechWidget>();

        bool invertedX = SpeechWidget.IsInvertedInXAxis(balloonType);
        Vector2 offset = new Vector2(invertedX ? -defaultSpeechOffset.x : defaultSpeechOffset.x, defaultSpeechOffset.y);
        widget.StartSpeech(text, attachedTo, offset, balloonType, finishCallback);
    }
}
