using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EchoPFXEffectOption
{
    public ECHOPFXOPTION    optType;
    //-----INPUT
    public int              passOrder;                      //use internally
    public float            startDelay;                     //sec before effect processed
    public float            attackTime;                     //sec for effect to 'ramp' up
    public float            sustainTime;                    //sec for effect to hold on/idle...
    public float            releaseTime;                    //sec for effect to 'ramp' down
    public float            fadeCur = 1f;                   // 0-1 of fade master control
    public float            fadeMin;
    public float            fadeMax = 1f;                   // 0-1 of fade master control
    public float            fadeMult = 1f;

    //-----CURVE
    public AnimationCurve   attackCurve;                    //how the ramp up occurs
    public AnimationCurve   sustainCurve;                   //how the hold varies over time
    public AnimationCurve   releaseCurve;                   //how the ramp down occurs

    //-----COLOR
    public float            maskDissolve;
    public AnimationCurve   maskDissolveCurve;
    public bool             maskAnimateTime;
    public Color            rgba = new Color(1,1,1,1);		//used for certain opts data
    public float            rgbaMultiply = 1;		        //used for certain opts data
    public AnimationCurve   rgbaCurve;                      //used to change how colors are blended

    //-----TEXTURE
    public bool             opt1;                           //opt toggles used for certain opt types (extra arguments)
    public bool             opt2;
    public int              intVal1;
    public float            floatVal1;
    public Texture2D        tex;                            //used for certain opts data as in the TEXTURE option This is the primary texture used on screen
    public Texture2D        texGradient;                    //gradient used by the COLOR option
    public ECHOPFXBLEND     texBlend;                       //used for certain opts data as in the TEXTURE option This is the blend equation to use when melding the primary and secondary textures
    private float           _uvAdd;

    //-----SHADER
    public int              key;                            //so we don't need to concat strings on each call.
    public int              poid;                           //sequencing order of each ECHOPFXOPTION effect so if duplicated we can refer to the correct one.
    public EchoPFXShaderOption po;                          //the shader that we should be using
    public Vector4          params1 = new Vector4(1, 1, 1, 0);	//extra args for certain opt types
    public Vector4          params2 = new Vector4(0.5f, 0.5f, 0.5f, 0);	//extra args for certain opt types
    public Vector4          overlayST = new Vector4(1, 1, 0, 0);	//uv overlay scrolling for repeating patterns and such (usually on textures)
    public Vector4          overlayST_Scroll  = new Vector4(0, 0, 0, 0);	//uv overlay scrolling rates for repeating patterns and such (usually on textures)
    public Vector4          customArgs  = new Vector4(0,0,0,0);	//extra args for certain opt types

    //-----MANAGER
    private float           _autoDelay;                     //used during runtime for auto-timing
    private float           _autoAttack;                    //used during runtime for auto-timing
    private float           _autoSustain;                   //used during runtime for auto-timing
    private float           _autoRelease;                   //used during runtime for auto-timing
    private float           _autoTime;                      //used during runtime for auto-timing
    private float           _autoTimeTotal;                 //used during runtime for auto-timing
    private bool            _autoSustainHold;               //used during runtime for auto-timing
    private float           _fadeMax = 0;                   //used during runtime for auto-timing
    private float           _autoAttackCur;                 //used during runtime for auto-timing
    private float           _autoSustainCur;                //used during runtime for auto-timing
    private float           _autoReleaseCur;                //used during runtime for auto-timing
    private int             _autoMode;                      //used during runtime for auto-timing
    private float           _autoPer;
    private EchoPFXRenderGroup  _erg;
    public bool             folded;                         //used in custom editor to hide or show certain gui stuff

    //-----CALLBACKS
    public delegate void fxCallback(float ipercentdone, EchoPFXEffectOption ieeo);
    private event fxCallback _callback;
    
    /// <summary>
    /// ResetDefaults must run after optType is set because its defaults switch on it.
    /// </summary>
    public EchoPFXEffectOption(ECHOPFXOPTION iopt, int ipoid)
    {
        this.poid = ipoid;
        this.optType = iopt;
        ResetDefaults();
    }

    public EchoPFXEffectOption(ECHOPFXOPTION iopt, int ipoid, EchoPFXShaderOption ieso)
    {
        this.poid = ipoid;
        this.optType = iopt;
        ResetDefaults(ieso);
    }

    /// <summary>
    /// Replaces any earlier callback, so only one listener is held. Passing null removes it.
    /// </summary>
    public void SetCallback(fxCallback icallback)
    {
        _callback = icallback;
    }
    
    /// <summary>
    /// Restores every tunable to its neutral value, then applies per-type presets. DISTORTION
    /// presets depend on the shader option's variant when one is given.
    /// </summary>
    public void ResetDefaults(EchoPFXShaderOption ieso = null)
    {
        startDelay = 0;
        attackTime = 0;
        sustainTime = 0;
        releaseTime = 0;
        fadeMin = 0;
        fadeMax = 1;
        fadeCur = 1;
        fadeMult = 1;
        tex = null;			            //used for certain opts data as in the TEXTURE option This is the primary texture used on screen

        //-----COLOR
        opt1 = false;
        opt2 = false;
        attackCurve = AnimationCurve.Linear(0, 0, 1, 1);
        sustainCurve = AnimationCurve.Linear(0, 1, 1, 1);
        releaseCurve = AnimationCurve.Linear(0, 1, 1, 0);
        rgba = new Color(1,1,1,1); //used for certain opts data)
        rgbaMultiply = 1; //used for certain opts data)
        rgbaCurve = AnimationCurve.Linear(0, 1, 1, 1);
        maskDissolve = 0;
        maskDissolveCurve = AnimationCurve.Linear(0, 1, 1, 0);
        maskAnimateTime = false;
        
        tex = null;                 //used for certain opts data as in the GAMET_TEXTURE option This is the texture to use to overlay on screen
        texGradient = null;
        customArgs = new Vector4(0, 0, 0, 0);

        overlayST = new Vector4(1, 1, 0, 0);	//used for certain opts data as in the GAMET_TEXTURE option This is the overlay scaling (zw scrolling speeds)
        overlayST_Scroll = new Vector4(0, 0, 0, 0);	//overlay scrolling rates
                {
        params1 = new Vector4(1, 1, 1, 1);	//extra args for certain opt types
        params2 = new Vector4(1, 1, 1, 1);	//extra args for certain opt types

        switch (optType)
        {
            case ECHOPFXOPTION.DISTORTION:
                if (ieso != null)
                {
                    // Each distortion variant gets its own preset. params1 and params2 start equal
                    // except in variant 6.
                    switch (ieso.BlockNext(0))
                    {
                        case 0:
                            params1 = new Vector4(16f, 2f, 0.3f, 0);
                            params2 = new Vector4(16f, 2f, 0.3f, 0);
                            break;
                        case 1:
                            params1 = new Vector4(0.5f, 0.5f, 32f, 0);
                            params2 = new Vector4(0.5f, 0.5f, 32f, 0);
                            break;
                        case 2:
                            params1 = new Vector4(0.5f, 0.5f, 0, 0.1f);
                            params2 = new Vector4(0.5f, 0.5f, 0, 0.1f);
                            break;
                        case 3:
                            params1 = new Vector4(0.5f, 0.5f, 0.03f, 0);
                            params2 = new Vector4(0.5f, 0.5f, 0.03f, 0);
                            break;
                        case 4:
                            params1 = new Vector4(0.5f, 0.5f, 0.04f, 0);
                            params2 = new Vector4(0.5f, 0.5f, 0.04f, 0);
                            break;
                        case 5:
                            params1 = new Vector4(0.5f, 0.5f, 170f, 0);
                            params2 = new Vector4(0.5f, 0.5f, 170f, 0);
                            break;
                        case 6:
                            params1 = new Vector4(0.5f, 0.5f, Mathf.PI, 0);
                            params2 = new Vector4(0.5f, 0.5f, 0, 0);
                            break;
                    }
                }
                else
                {
                    params1 = new Vector4(0.5f, 0.5f, 0.5f, 0);
                    params2 = new Vector4(0.5f, 0.5f, 0.5f, 0);
                }
                break;
            case ECHOPFXOPTION.GREYSCALE:
                break;
            case ECHOPFXOPTION.COLOR:
                break;
            case ECHOPFXOPTION.COLOR_CORRECT:
                break;
            case ECHOPFXOPTION.CONTRAST:
                params1 = new Vector4(0.5f, 0.5f, 0.5f, 1);
                params2 = new Vector4(0.5f, 0.5f, 0.5f, 1);
                break;
            case ECHOPFXOPTION.GAMMA:
                params1 = new Vector4(0.5f, 0.5f, 0.5f, 1);
                params2 = new Vector4(0.5f, 0.5f, 0.5f, 1);
                break;
            case ECHOPFXOPTION.POSTERIZE:
                params1 = new Vector4(8f, 8f, 8f, 1);
                break;
            case ECHOPFXOPTION.INVERSE:
                break;
            case ECHOPFXOPTION.RGB_SEPARATE:
                params1 = new Vector4(0, 0, 0, 0);
                params2 = new Vector4(0, 0, 0, 0);
                break;
            case ECHOPFXOPTION.LUMRAMP:
                break;
            case ECHOPFXOPTION.SCANLINES:
                params1 = new Vector4(2f, 0, 2f, 0);
                // Scanlines start with both option toggles on.
                opt1 = true;
                opt2 = true;
                break;
            case ECHOPFXOPTION.AVERAGE_PIXEL:
                break;
            case ECHOPFXOPTION.NOISE:
                break;
            case ECHOPFXOPTION.TEXTURE:
                break;
            case ECHOPFXOPTION.CUSTOM_FRAG:
                break;
        }
                }
    }
    
    public void DefaultTimingSet(float istartDelay, float iattackTime, float isustainTime, float ireleaseTime)
    {
        startDelay = istartDelay;
        attackTime = iattackTime;
        sustainTime = isustainTime;
        releaseTime = ireleaseTime;
    }

    /// <summary>
    /// Arms the envelope. Mode 1 waits for startDelay, mode 2 starts the attack at once, and mode 0
    /// stays dormant when there is no delay and every phase is zero. A negative sustainTime selects
    /// an endless sustain.
    /// </summary>
    public void Start()
    {
        _autoMode = 1;
        _autoDelay = startDelay;
        _autoAttackCur = _autoAttack = attackTime;
        _autoSustainCur = _autoSustain = sustainTime;
        _autoReleaseCur = _autoRelease = releaseTime;
        if (sustainTime < 0.0)
        {
            _autoSustainHold = true;
        }
        else
        {
            _autoSustainHold = false;
        }
        _autoTime = 0;
        // Excludes the delay, so _percent counts from the start of the attack.
        _autoTimeTotal = _autoAttack + _autoSustain + _autoRelease;
        if (startDelay <= 0.00001f)
        {
            _autoMode = 2;
            if (_autoSustain <= 0.00001f && _autoAttack <= 0.00001f && _autoRelease <= 0.00001f)
            {
                _autoMode = 0;
            }
        }
        if (_autoMode > 0)
        {
            // A dormant effect keeps its current fadeCur. Any timed effect restarts from fadeMin.
            fadeCur = fadeMin;
        }
        // Release ramps down from _fadeMax, so it is reset here in case a previous Stop lowered
        // it.
        _fadeMax = fadeMax;
    }

    /// <summary>
    /// A negative scale is ignored and leaves the previous timing state untouched. Otherwise all
    /// four times are multiplied, e.g. 0.5 turns a 2 s attack into 1 s.
    /// </summary>
    public void Start(float iscale)
    {
        if (iscale < 0)
        {
            return;
        }
        _autoMode = 1;
        _autoDelay = startDelay * iscale;
        _autoAttackCur = _autoAttack = attackTime * iscale;
        _autoSustainCur = _autoSustain = sustainTime * iscale;
        _autoReleaseCur = _autoRelease = releaseTime * iscale;
        if (sustainTime < 0.0)
        {
            _autoSustainHold = true;
        }
        else
        {
            _autoSustainHold = false;
        }
        _autoTime = 0;
        _autoTimeTotal = _autoAttack + _autoSustain + _autoRelease;
        if (startDelay <= 0.00001f)
        {
            _autoMode = 2;
            if (_autoSustain <= 0.00001f && _autoAttack <= 0.00001f && _autoRelease <= 0.00001f)
            {
                _autoMode = 0;
            }
        }
        if (_autoMode > 0)
        {
            fadeCur = fadeMin;
        }
        _fadeMax = fadeMax;
    }

    /// <summary>
    /// Jumps to release from wherever the envelope is. Taking _fadeMax from fadeCur makes the ramp
    /// start at the current level, with no jump up to fadeMax.
    /// </summary>
    public void Stop()
    {
        _autoMode = 4;
        _fadeMax = fadeCur;
    }

    /// <summary>
    /// Also rescales the release, e.g. releaseTime 2 with scale 0.5 gives a 1 s ramp-down.
    /// </summary>
    public void Stop(float ireleaseTimeScale)
    {
        _autoMode = 4;
        _autoReleaseCur = _autoRelease = releaseTime * ireleaseTimeScale;
        _fadeMax = fadeCur;
    }

    //returns autoMode
    public int Process()
    {
        // A negative mode means the envelope has finished. Nothing scrolls or calls back after
        // that.
        if (_autoMode < 0)
        {
            return 0;
        }
        //the scroll is additive so we cannot directly set it
        if(overlayST_Scroll != new Vector4(0,0,0,0))
        {
            overlayST.z += overlayST_Scroll.x * EchoPFXManager.globalFPS * overlayST_Scroll.z * Time.deltaTime;
            overlayST.w += overlayST_Scroll.y * EchoPFXManager.globalFPS * overlayST_Scroll.w * Time.deltaTime;
            // The wrap keeps each offset inside 0..1, e.g. 1.3 becomes 0.3 and -0.25 becomes 0.75.
            if(overlayST.z > 1)
            {
                overlayST.z -= Mathf.Floor(overlayST.z);
            }
            if (overlayST.z < 0)
            {
                overlayST.z -= Mathf.Floor(overlayST.z);
            }
            if (overlayST.w > 1)
            {
                overlayST.w -= Mathf.Floor(overlayST.w);
            }
            if (overlayST.w < 0)
            {
                overlayST.w -= Mathf.Floor(overlayST.w);
            }
        }
        //  0 = auto manaager not on/dormant 
        //  1 = waiting before attack
        //  2 = attacking
        //  3 = sustaining
        //  4 = releasing
        //  5 = complete
        switch (_autoMode)
        {
            case 0:
                // Dormant effects skip the envelope, percent and callback, and report 1.
                return 1;
            case 1:     //waiting
                _autoDelay -= Time.deltaTime;
                if (_autoDelay <= 0)
                {
                    _autoTime = 0;
                    _autoMode = 2;
                }
                else
                {
                    // While waiting there is no percent update and no callback.
                    return 0;
                }
                break;
            case 2:     //attacking
                _autoTime += Time.deltaTime;
                _autoAttackCur -= Time.deltaTime;
                if (_autoAttackCur > 0)
                {
                    fadeCur = Mathf.Lerp(fadeMin, fadeMax, attackCurve.Evaluate(Mathf.Clamp((_autoAttack - _autoAttackCur) / _autoAttack, 0.0f, 1.0f)));
                }
                else
                {
                    // Once the attack ends, fadeMax becomes the release start point, so a release
                    // straight after the attack begins from full level.
                    _fadeMax = fadeMax;
                    // A zero sustain goes directly to release.
                    if (Mathf.Approximately(_autoSustain, 0))
                    {
                        _autoMode = 4;
                    }
                    else
                    {
                        _autoMode = 3;
                    }
                }
				break;
            case 3:     //sustaining
                _autoTime += Time.deltaTime;
                if (!_autoSustainHold)
                {
                    _autoSustainCur -= Time.deltaTime;
                    if (_autoSustainCur > 0)
                    {
                        // Progress through sustain, e.g. sustain 2 s with 0.5 s left gives 0.75 on
                        // sustainCurve.
                        fadeCur = Mathf.Lerp(fadeMin, fadeMax, sustainCurve.Evaluate((_autoSustain - _autoSustainCur) / _autoSustain));
                    }
                    else
                    {
                        _autoMode = 4;
                        // Release starts from the last sustained level.
                        _fadeMax = fadeCur;
                    }
                }
                else
                {
                    // The endless hold loops sustainCurve back and forth once per second, e.g.
                    // _autoTime 1.25 reads the curve at 0.75.
                    fadeCur = Mathf.Lerp(fadeMin, fadeMax, sustainCurve.Evaluate(Mathf.PingPong(_autoTime, 1.0f)));
                }
                break;
            case 4:     //releasing
                _autoTime += Time.deltaTime;
                _autoReleaseCur -= Time.deltaTime;
                if (_autoReleaseCur >= 0)
                {
                    // Remaining fraction of the release. With the default curve it runs from
                    // _fadeMax down to fadeMin, e.g. 0.5 s left of 2 s reads the curve at 0.25.
                    fadeCur = Mathf.Lerp(_fadeMax, fadeMin, releaseCurve.Evaluate(Mathf.Clamp(_autoReleaseCur / _autoRelease, 0.0f, 1.0f)));
                }
                else
                {
                    // Snaps exactly to fadeMin so the effect ends at its resting level.
                    fadeCur = fadeMin;
                    _autoMode = 5;
                }
                break;
            default:
                // Reached on the call after completion. This call still returns -1 and fires the
                // callback, and later calls return 0.
                _autoMode = -1;
                break;
        }
        _percent = (_autoTime / _autoTimeTotal);

        // For DISTORTION, po must be assigned before Process runs.
        if (optType == ECHOPFXOPTION.DISTORTION && po.BlockNext(0) == 2)
        {
            params1.z = Mathf.Lerp(0, 1, _percent);
        }

        //change colors
        if (optType == ECHOPFXOPTION.COLOR)
        {
            // _percent is divided by _autoTimeTotal, so the gradient is only indexed when the
            // envelope has length.
            if (_autoTimeTotal > 0 && _gradient != null)
            {
                // Maps percent onto the sampled gradient, e.g. 256 entries at 0.5 gives
                // Lerp(0,255,0.5)=127.5, which is index 127.
                rgba = _gradient[(int)Mathf.Lerp(0, _gradient.Length - 1, Mathf.Clamp(_percent, 0, 1))];
            }
        }
        //change mask
        if(maskAnimateTime && _autoTimeTotal > 0)
        {
            maskDissolve = _percent;
        }

        //do it!
        if (_callback != null)
        {
            _callback(_percent, this);
        }
        return _autoMode;
    }

    private float _percent;    

    private Color[] _gradient;
    public void ValidateInput()
    {
        // Packs poid above the low 8 bits, e.g. poid 2 with optType 5 gives 517. Keys stay
        // distinct while optType is below 256.
        key = (poid << 8) + (int)optType;

        //-----COLOR
        if (optType == ECHOPFXOPTION.COLOR && Application.isPlaying)
        {
            if (texGradient != null)
            {
                Color[] tc = texGradient.GetPixels();
                if (tc != null && tc.Length > 1)
                {
                    _gradient = new Color[texGradient.width];
                    float curper;
                    for (int n = 0; n < texGradient.width; n++)
                    {
                        curper = n / (texGradient.width - 1f);
                        // rgbaCurve picks the texture row per column, e.g. height 4 with curve
                        // value 0.5 gives (int)(3*0.5)=row 1.
                        int valueToUse = (int)((texGradient.height-1) * rgbaCurve.Evaluate(curper));
                        // GetPixels is row-major from the bottom row, so column 10 of row 1 in a
                        // 256-wide texture is index 266.
                        _gradient[n] = tc[n + (texGradient.width * valueToUse)];
                    }
                }
            }
            else
            {
                // Without a texture, two copies of rgba give Process a valid gradient that never
                // changes colour.
                _gradient = new Color[2];
                _gradient[0] = rgba;
                _gradient[1] = rgba;
            }
        }

        // sustainTime is left unclamped because a negative value selects the endless hold in
        // Start.
        if (startDelay < 0)
        {
            startDelay = 0;
        }
        if (attackTime < 0)
        {
            attackTime = 0;
        }
        if (releaseTime < 0)
        {
            releaseTime = 0;
        }
        if (fadeMin < 0)
        {
            fadeMin = 0;
        }
        if (fadeMin > 1)
        {
            fadeMin = 1;
        }
        if (fadeMax > 1)
        {
            fadeMax = 1;
        }
        if (fadeMax < 0)
        {
            fadeMax = 0;
        }
        // The colour multiplier is kept within 0..8.
        if (rgbaMultiply < 0)
        {
            rgbaMultiply = 0;
        }
        if (rgbaMultiply > 8)
        {
            rgbaMultiply = 8;
        }
    }

    //make copy of me.
    public void CopyTo(EchoPFXEffectOption iepo)
    {
        // Copies settings only. Curves, fadeMult, opt1/opt2, int and float args, texGradient, mask
        // fields, poid, key, callback and runtime timing keep the target's own values. Vectors and
        // colours are structs and copy by value, and textures are shared references.
        iepo.optType = optType;

        iepo.startDelay = startDelay;
        iepo.attackTime = attackTime;
        iepo.sustainTime = sustainTime;
        iepo.releaseTime = releaseTime;
        iepo.fadeCur = fadeCur;
        iepo.fadeMin = fadeMin;
        iepo.fadeMax = fadeMax;

        iepo.rgba = rgba; 
        iepo.rgbaMultiply = rgbaMultiply;
        iepo.params1 = params1;						                                            //extra args for certain opt types
        iepo.params2 = params2;						                                            //extra args for certain opt types

        iepo.tex = tex;					//used for certain opts data as in the GAME_TEXTURE option This is the texture to use to overlay on screen
        iepo.texBlend = texBlend;	//used for certain opts data as in the GAME_TEXTURE option This is the blend equation to use when melding the primary and secondary textures
        iepo.customArgs = customArgs;
        iepo.overlayST = overlayST;						                        //used for certain opts data as in the GAME_TEXTURE option This is the overlay scaling (zw scrolling speeds)
        iepo.overlayST_Scroll = overlayST_Scroll;
    }
}

/// <summary>
/// Groups the effects that share one fade mask. orderList holds the order ids of the shader options
/// using it, with no duplicates.
/// </summary>
public class EchoPFXMask
{
    public Texture2D tex;
    public bool alwaysOn;                       //if alwaysOn is true then this mask will always be on. If not then the mask will only be on if there is an effect applied with this mask
    public bool dissolve;
    public int countDissolve;
    public int countNormal;
    public List<int> orderList;

    public EchoPFXMask(EchoPFXShaderOption ieso)
    {
        orderList = new List<int>();
        // Seeded with the order of the shader option that created the mask.
        orderList.Add((int)ieso.order);
        tex = ieso.fadeMask;
        dissolve = ieso.fadeMaskDissolve;
        alwaysOn = false;
    }

    public void AddOrderID(int iorder)
    {
        if (!orderList.Contains(iorder))
        {
            orderList.Add(iorder);
        }
    }
}
