/*
 * Plays a boot sequence: one logo, then a second, then the splash screen. Init fades the
 * transition screen out. After two seconds or a skip, the fader swaps in the second sprite. After
 * another wait or skip, the transition fades in, the logo is destroyed, unused assets are
 * unloaded, the splash is queued on backbone and this object destroys itself.
 */
using UnityEngine;

public class LogoScreen : BigPharmaBase {
	private tk2dSprite _logo;
	public tk2dSprite logo
	{
		get 
		{
			if (_logo == null)
			{
				_logo = transform.Find("Logo").GetComponent<tk2dSprite>();
			}
			return _logo;
		}
	}
	private Fader _fader;
    public Fader fader
    {
        get
        {
            if (_fader == null)
            {
                _fader = transform.Find("Logo").GetComponent<Fader>();
            }
            return _fader;
        }
    }

    /// <summary>
    /// Set only while a logo is waiting on the timer. Each switch clears it first, so it runs once.
    /// </summary>
    private System.Action NextStep;

    private float timer;
    private float period;
    
    void Update()
    {
        timer += Time.deltaTime;
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.anyKeyDown)
		{
		    Skip();
		}
        
        // After Skip, timer equals period, so a pending step runs in the same frame. During a fade
        // NextStep is null, and the fade callback checks isSkipping instead.
        if (timer >= period && NextStep != null)
        {
            NextStep();
        }
    }

    private bool isSkipping;
    void Skip()
    {
        isSkipping = true;
        timer = period;
    }

	public void Init()
    {
        logo.SetSprite("zalsarix_logo");
        backbone.transitionScreen.FadeOut(0.5f, () => 
        {
            if (isSkipping)
            {
                SwitchToObsavik();
            }
            else
            {
                timer = 0;
                period = 2f;
                NextStep += SwitchToObsavik;
            }
        },0);
    }
    
    void SwitchToObsavik()
    {
        // Reset so a skip on the first logo does not also cut the second one short.
        isSkipping = false;
        NextStep = null;
        fader.FadeOut(0.5f, () => 
        {
            logo.SetSprite("obsavik_logo");
            fader.FadeIn(0.5f, ()=>
            {
                if (isSkipping)
                {
                    SwitchToSplash();
                }
                else
                {
                    timer = 0;
                    period = 2f;
                    NextStep += SwitchToSplash;
                }
            },0.3f);
        }, 0);
    }

	void SwitchToSplash()
    {
        NextStep = null;

		backbone.transitionScreen.FadeIn(0.5f, ()=> 
        {
			Destroy(logo.gameObject);
            Resources.UnloadUnusedAssets();
			// The coroutine runs on backbone because this object is destroyed straight afterwards.
			backbone.StartCoroutine(TWMath.DoInOneFrame(backbone.CreateSplashScreen));
            Destroy(gameObject);
        }, 0);
    }
}
