/*
 * Fades the alpha of a shader colour property on this object's renderer, starting at Start. FadeIn
 * fades up, FadeOut fades down, and InOutLoop fades back and forth without end. Registered
 * callbacks receive this component when a one-shot fade finishes; the loop never finishes, so it
 * never calls them.
 */
using UnityEngine;
using DG.Tweening;

public class TweenFade : MonoBehaviour
{
    public enum FadeMode
    {
        FadeIn,
        FadeOut,
        InOutLoop,
    }

    public delegate void TweenFadeCallBack(TweenFade fade);

    public FadeMode fadeMode;
    public float startDelay;
    public float alphaMinValue;
    public float speed = 1.0f;
    public Ease ease = Ease.OutExpo;
    public string shaderColorProperty = "_TintColor";
    public float alphaMaxValue = 0.5f;

    private TweenFadeCallBack _callback;

    void Start()
    {
        // The shared material is copied and the copy assigned, so the fade changes only this
        // renderer and not others using that material.
        Material sourceMaterial = GetComponent<Renderer>().sharedMaterial;
        Material material = new Material(sourceMaterial);
        GetComponent<Renderer>().material = material;
        Color color = material.GetColor(shaderColorProperty);

        switch (fadeMode)
        {
            case FadeMode.FadeIn:
                color.a = alphaMinValue;
                material.SetColor(shaderColorProperty, color);
                // The tween is speed-based, so speed is alpha per second. Going from 0 to the
                // default maximum of 0.5 at speed 1 takes 0.5 s after startDelay.
                material.DOFade(alphaMaxValue, shaderColorProperty, speed)
                    .SetEase(ease)
                    .SetDelay(startDelay)
                    .SetSpeedBased(true)
                    .OnComplete(CompleteCallBack);
                break;

            case FadeMode.FadeOut:
                color.a = alphaMaxValue;
                material.SetColor(shaderColorProperty, color);
                material.DOFade(alphaMinValue, shaderColorProperty, speed)
                    .SetEase(ease)
                    .SetDelay(startDelay)
                    .SetSpeedBased(true)
                    .OnComplete(CompleteCallBack);
                break;

            case FadeMode.InOutLoop:
                // Starts at the maximum and yoyos between maximum and minimum forever.
                color.a = alphaMaxValue;
                material.SetColor(shaderColorProperty, color);
                material.DOFade(alphaMinValue, shaderColorProperty, speed)
                    .SetEase(ease)
                    .SetDelay(startDelay)
                    .SetSpeedBased(true)
                    .SetLoops(-1, LoopType.Yoyo);
                break;

            default:
                break;
        }
    }

    void Update()
    {

    }

    private void CompleteCallBack()
    {
        if (_callback != null)
        {
            _callback(this);
        }
    }

    /// <summary>
    /// Callbacks chain onto one multicast delegate and are called in the order they were added.
    /// </summary>
    public void AddCallBack(TweenFadeCallBack callback)
    {
        if (_callback == null)
        {
            _callback = callback;
        }
        else
        {
            _callback += callback;
        }
    }

    public void RemoveCallBack(TweenFadeCallBack callback)
    {
        if (_callback != null)
        {
            _callback -= callback;
        }
    }

    private void DestroySelf()
    {
        DestroyObject(gameObject);
    }
}
