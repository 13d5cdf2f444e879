/*
 * Shows one speech balloon: it types localized text letter by letter, follows a transform at an
 * offset, and after a multiple of the typing time calls the finish callback and returns to its
 * pool. StartSpeech sets the text, timing, mirroring and the balloon and label layout for the
 * balloon type. Update then advances the typing, position and timeout, and FinishSpeech can also
 * end the speech early. Default balloon and label sizes are read from the widget's own layout on
 * first use and reused after that.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SpeechWidget : PooledObject
{
    public UILabel textLabel = null;
    public UISprite speechBalloon = null;

    /// <summary>
    /// Fixed typing time added to every speech, in seconds.
    /// </summary>
    public float constTimePerSpeech = 0.25f;
    /// <summary>
    /// Typing time added per character of the localized text.
    /// </summary>
    public float timePerLetter = 0.1f;
    /// <summary>
    /// The speech ends at this multiple of the typing time; 1.25 s of typing ends at 2.5 s, leaving
    /// the full text shown for 1.25 s.
    /// </summary>
    public float timeFactorToDisappear = 2.0f;

    private string text = string.Empty;
    private bool textAppearing = true;
    private float textAppearDuration = 1.0f;
    private Transform attachedTo = null;
    private Vector3 offset = new Vector2(0.0f, 0.0f);
    private SpeechFinishedDelegate finishCallback = null;

    /// <summary>
    /// A zero size means the default layout has not been read yet.
    /// </summary>
    private Vector2 defaultBalloonSize = Vector2.zero;
    private Vector3 defaultBalloonOffset = Vector3.zero;
    private Vector2 defaultTextSize = Vector2.zero;
    private Vector3 defaultTextOffset = Vector3.zero;


    /// <summary>
    /// Seconds since StartSpeech.
    /// </summary>
    private float timer = 0.0f;

    //-----------------------------------------------------------
    private void Start()
    {
        DebugUtils.Assert(textLabel != null && speechBalloon != null, "Invalid parameters!");
    }

    //-----------------------------------------------------------
    private void Update()
    {
        float dt = Time.deltaTime;

        timer += dt;

        // Set the new text
        if (textAppearing)
        {
            if (timer < textAppearDuration)
            {
                // With 10 letters at half the duration, 10 * 0.5 rounds to 5 letters shown.
                float blend = timer / textAppearDuration;
                int numLetters = Mathf.RoundToInt(text.Length * blend);

                textLabel.text = text.Substring(0, numLetters);
            }
            else
            {
                textLabel.text = text;
                textAppearing = false;
            }
        }

        // Set the position
        if (attachedTo != null)
        {
            // Following stops once attachedTo is null or destroyed, since Unity objects compare
            // equal to null after destruction.
            transform.position = attachedTo.position + offset;
        }

        // Finish the speech ?
        if (timer >= timeFactorToDisappear * textAppearDuration)
        {
            FinishSpeech();
        }
    }

    //-----------------------------------------------------------
    public void StartSpeech(string text, Transform attachedTo, Vector2 offset, SpeechBalloonType balloonType, SpeechFinishedDelegate finishCallback)
    {
        // Text is a localization key; the shown string is the translation, and the duration below
        // uses its length.
        string localizedText = Localization.Get(text);
        this.text = localizedText;
        this.attachedTo = attachedTo;
        this.finishCallback = finishCallback;

        // The offset has no depth component.
        this.offset = new Vector3(offset.x, offset.y, 0.0f);

        textAppearing = true;
        timer = 0.0f;
        // With the defaults, a 10-character text types for 0.25 + 10 * 0.1 = 1.25 s.
        textAppearDuration = constTimePerSpeech + localizedText.Length * timePerLetter;

        // Set the position immediately
        transform.position = attachedTo.position + this.offset;

        // Set the new balloon mirrored or not
        bool invertedX = IsInvertedInXAxis(balloonType);
        // Only the balloon sprite is mirrored; the label keeps positive scale so the text is not
        // reversed.
        Vector3 scaleX = new Vector3(invertedX ? -1.0f : 1.0f, 1.0f, 1.0f);
        speechBalloon.transform.localScale = scaleX;

        // Then the final size, sprite and offset
        string spriteName;
        Vector2 size;
        Vector3 offs;
        GetBalloonSpriteConfig(balloonType, out spriteName, out size, out offs);

        speechBalloon.spriteName = spriteName;
        // Sizes are truncated to whole units for the widgets.
        speechBalloon.width = (int)size.x;
        speechBalloon.height = (int)size.y;
        speechBalloon.transform.localPosition = offs;

        GetTextLabelConfig(balloonType, out size, out offs);

        textLabel.width = (int)size.x;
        textLabel.height= (int)size.y;
        textLabel.transform.localPosition = offs;
    }

    //-----------------------------------------------------------
    public void FinishSpeech()
    {
        // Call the callback
        var callback = finishCallback;
        // Clearing the field before the call means the callback cannot fire a second time for this
        // speech.
        finishCallback = null;
        if (callback != null)
        {
            callback();
        }

        // Returns the widget to its pool.
        Release();
    }

    //-----------------------------------------------------------
    private void GetBalloonSpriteConfig(SpeechBalloonType type, out string spriteName, out Vector2 size, out Vector3 offset)
    {
        // The default layout is read on first use; a zero-size balloon is read again on each call.
        if (defaultBalloonSize.sqrMagnitude < Mathf.Epsilon)
        {
            defaultBalloonSize.x = speechBalloon.width;
            defaultBalloonSize.y = speechBalloon.height;

            defaultBalloonOffset = speechBalloon.transform.localPosition;
        }

		spriteName = "SpeechBalloon";
        size = defaultBalloonSize;
        offset = defaultBalloonOffset;

        switch (type)
        {
            case SpeechBalloonType.Normal:
            {
                spriteName = "SpeechBalloon";
                size = defaultBalloonSize;
                offset = defaultBalloonOffset;
                break;
            }

            case SpeechBalloonType.NormalInverted:
            {
				spriteName = "SpeechBalloon";
				size = defaultBalloonSize;
                offset = defaultBalloonOffset;
                break;
            }

            case SpeechBalloonType.Large:
            {
				spriteName = "SpeechBalloonLarge";
				// A large balloon doubles the default size and moves right by half the default
				// width; 100 by 50 becomes 200 by 100, shifted by 50.
				size = 2.0f * defaultBalloonSize;
                offset = defaultBalloonOffset + new Vector3(0.5f * defaultBalloonSize.x, 0.0f);
                break;
            }

            case SpeechBalloonType.LargeInverted:
            {
				spriteName = "SpeechBalloonLarge";
				size = 2.0f * defaultBalloonSize;
                offset = defaultBalloonOffset + new Vector3(0.5f * defaultBalloonSize.x, 0.0f);
                break;
            }

            default:
            {
                DebugUtils.Assert(false, "Unknown speech balloon type: " + type);
                break;
            }
        }
    }

    //-----------------------------------------------------------
    private void GetTextLabelConfig(SpeechBalloonType type, out Vector2 size, out Vector3 offset)
    {
        // Same lazy read of the default layout as for the balloon.
        if (defaultTextSize.sqrMagnitude < Mathf.Epsilon)
        {
            defaultTextSize.x = textLabel.width;
            defaultTextSize.y = textLabel.height;

            defaultTextOffset = textLabel.transform.localPosition;
        }

        size = defaultTextSize;
        offset = defaultTextOffset;

        switch (type)
        {
            case SpeechBalloonType.Normal:
            {
                size = defaultTextSize;
                offset = defaultTextOffset;
                break;
            }

            case SpeechBalloonType.NormalInverted:
            {
                size = defaultTextSize;
                offset = defaultTextOffset;
                break;
            }

            case SpeechBalloonType.Large:
            {
                // Large types double the label area but keep its default position.
                size = 2.0f * defaultTextSize;
                offset = defaultTextOffset;
                break;
            }

            case SpeechBalloonType.LargeInverted:
            {
                size = 2.0f * defaultTextSize;
                offset = defaultTextOffset;
                break;
            }

            default:
            {
                DebugUtils.Assert(false, "Unknown speech balloon type: " + type);
                break;
            }
        }
    }


    //-----------------------------------------------------------
    public static bool IsInvertedInXAxis(SpeechBalloonType type)
    {
        // Depends on enum order: NormalInverted and every value ordered after it count as
        // inverted.
        return type >= SpeechBalloonType.NormalInverted;
    }
}
