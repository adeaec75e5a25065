/*
 * Runs the options panel. It reads the shared settings in g.gl and lets the player change graphics
 * level, music and effect sound, auto play, language, other-ship visibility and contract alarms,
 * showing each value on its button. Every handler changes g.gl first and then calls updateView to
 * redraw. Settings reach PlayerPrefs only through saveOption, which runs on close and when the
 * language changes. On/off values double as indexes into spriteOnOff and stringOnOff, where 0 is
 * off and 1 is on.
 */
using UnityEngine;

public class OptionVC : MonoBehaviour
{
    public UnityEngine.UI.Text textTitle;

    public UnityEngine.UI.Text textGraphicText;
    /// <summary>
    /// Holds three buttons indexed by graphic level 0 to 2; the selected one shows the on sprite.
    /// </summary>
    public UnityEngine.UI.Button[] buttonGraphics;

    public UnityEngine.UI.Text[] textButtonGraphics;

    public UnityEngine.UI.Text textSoundText;

    public UnityEngine.UI.Text textBGMText;
    public UnityEngine.UI.Text textEffectText;

    public UnityEngine.UI.Button buttonBGM;
    public UnityEngine.UI.Button buttonEffect;

    public UnityEngine.UI.Text textButtonBGM;
    public UnityEngine.UI.Text textButtonEffect;

    public UnityEngine.UI.Slider sliderBGM;
    public UnityEngine.UI.Slider sliderEffect;

    public UnityEngine.UI.Text textAutoPlayText;
    public UnityEngine.UI.Text textAutoPlay;
    public UnityEngine.UI.Button buttonAutoPlay;
    public UnityEngine.UI.Text textButtonAutoPlay;

    public UnityEngine.UI.Text textLanguageText;
    public UnityEngine.UI.Text textLanguage;
    public UnityEngine.UI.Button buttonSetLang;
    public GameObject FrameLang;

    public UnityEngine.UI.Text textShowOtherShip;
    public UnityEngine.UI.Button buttonShowOtherShip;
    public UnityEngine.UI.Text textButtonShowOtherShip;

    public UnityEngine.UI.Text textLongTermContractAlarm;
    public UnityEngine.UI.Text textLongContractStartAlarm;
    public UnityEngine.UI.Button buttonLongContractStartAlarm;
    public UnityEngine.UI.Text textButtonLongContractStartAlarm;
    public UnityEngine.UI.Text textLongContractCompleteAlarm;
    public UnityEngine.UI.Button buttonLongContractCompleteAlarm;
    public UnityEngine.UI.Text textButtonLongContractCompleteAlarm;
    public UnityEngine.UI.Text textLongContractDelayAlarm;
    public UnityEngine.UI.Button buttonLongContractDelayAlarm;
    public UnityEngine.UI.Text textButtonLongContractDelayAlarm;
    public UnityEngine.UI.Text textLongContractNonStartAlarm;
    public UnityEngine.UI.Button buttonLongContractNonStartAlarm;
    public UnityEngine.UI.Text textButtonLongContractNonStartAlarm;

	public UnityEngine.UI.Text textShowGameTip;

    /// <summary>
    /// Index 0 is the off look and index 1 the on look. Integer flags and bools converted to 0 or 1
    /// index this array directly.
    /// </summary>
    public Sprite[] spriteOnOff;

    /// <summary>
    /// Filled by setLang and indexed by updateView, so setLang must run first.
    /// </summary>
    string[] stringOnOff = new string[2];
    /// <summary>
    /// Display names indexed by g.gl.Language, so Language must be 0 to 6.
    /// </summary>
    string[] stringLang = new string[7];

    void Start()
    {
        // setLang runs before updateView because updateView reads the arrays that setLang fills.
        setLang();
        updateView();
    }

    void setLang()
    {
        textTitle.text = g.sub_lang.getString("option");
        textGraphicText.text = g.sub_lang.getString("graphic");
        textButtonGraphics[0].text = g.sub_lang.getString("low");
        textButtonGraphics[1].text = g.sub_lang.getString("normal");
        textButtonGraphics[2].text = g.sub_lang.getString("high");

        textSoundText.text = g.sub_lang.getString("sound");
        textBGMText.text = g.sub_lang.getString("bgm");
        textEffectText.text = g.sub_lang.getString("effect_sound");

        textAutoPlayText.text = g.sub_lang.getString("auto_play");
        textAutoPlay.text = g.sub_lang.getString("auto_play_msg");

        textLanguageText.text = g.sub_lang.getString("set_language");

        textShowOtherShip.text = g.sub_lang.getString("set_show_other_ship");

        textLongTermContractAlarm.text = g.sub_lang.getString("long_term_contract_alarm");
        textLongContractStartAlarm.text = g.sub_lang.getString("long_contract_start_alarm");
        textLongContractCompleteAlarm.text = g.sub_lang.getString("long_contract_complete_alarm");
        textLongContractDelayAlarm.text = g.sub_lang.getString("long_contract_delay_alarm");

		textShowGameTip.text = g.sub_lang.getString("show_game_tip");

        // The on/off labels are fixed English text and do not go through the localization table.
        stringOnOff[0] = "Off";
        stringOnOff[1] = "On";

        // Each language name is written in its own language and is not looked up through the
        // localization table.
        stringLang[0] = "한국어";
        stringLang[1] = "English";
        stringLang[2] = "Español";
        stringLang[3] = "Deutsch";
        stringLang[4] = "簡体";
        stringLang[5] = "繁体";
        stringLang[6] = "日本語";
    }

    void updateView()
    {
        // All three graphics buttons are reset to off before the current level's button is set on,
        // so exactly one is highlighted. A GraphicLevel outside 0 to 2 would index past the array.
        for (int a = 0; a < 3; a++)
        {
            buttonGraphics[a].image.sprite = spriteOnOff[0];
        }
        buttonGraphics[g.gl.GraphicLevel].image.sprite = spriteOnOff[1];

        // OnBGM and OnEffect hold 0 or 1 and index the sprite and label arrays directly.
        buttonBGM.image.sprite = spriteOnOff[g.gl.OnBGM];
        textButtonBGM.text = stringOnOff[g.gl.OnBGM];
        buttonEffect.image.sprite = spriteOnOff[g.gl.OnEffect];
        textButtonEffect.text = stringOnOff[g.gl.OnEffect];

        // The sliders are reset from the stored volumes so that they match after a toggle changes
        // the volume.
        sliderBGM.value = g.gl.VolumeBGM;
        sliderEffect.value = g.gl.VolumeEffect;

        // Bool settings are converted to 0 or 1, and the same index selects both the sprite and
        // the label.
        int _index = g.gl.AutoTimePlay ? 1 : 0;
        buttonAutoPlay.image.sprite = spriteOnOff[_index];
        textButtonAutoPlay.text = stringOnOff[_index];

        textLanguage.text = stringLang[g.gl.Language];

        _index = g.gl.ShowSpaceUserShip ? 1 : 0;
        buttonShowOtherShip.image.sprite = spriteOnOff[_index];
        textButtonShowOtherShip.text = stringOnOff[_index];

        _index = g.gl.LongContractStartAlarm ? 1 : 0;
        buttonLongContractStartAlarm.image.sprite = spriteOnOff[_index];
        textButtonLongContractStartAlarm.text = stringOnOff[_index];

        _index = g.gl.LongContractCompleteAlarm ? 1 : 0;
        buttonLongContractCompleteAlarm.image.sprite = spriteOnOff[_index];
        textButtonLongContractCompleteAlarm.text = stringOnOff[_index];

        _index = g.gl.LongContractDelayAlarm ? 1 : 0;
        buttonLongContractDelayAlarm.image.sprite = spriteOnOff[_index];
        textButtonLongContractDelayAlarm.text = stringOnOff[_index];
    }

    /// <summary>
    /// Writes every setting to PlayerPrefs, storing bools as 1 or 0. It then applies the graphic
    /// level to QualitySettings only if the level differs from the current one, using GraphicLevel
    /// directly as the quality index.
    /// </summary>
    void saveOption()
    {
        PlayerPrefs.SetInt("ON_BGM", g.gl.OnBGM);
        PlayerPrefs.SetInt("ON_EFFECT", g.gl.OnEffect);
        PlayerPrefs.SetFloat("VOLUME_BGM", g.gl.VolumeBGM);
        PlayerPrefs.SetFloat("VOLUME_EFFECT", g.gl.VolumeEffect);
        PlayerPrefs.SetInt("GRAPHIC_LEVEL", g.gl.GraphicLevel);
        PlayerPrefs.SetInt("CHECK_LANGUAGE", g.gl.Language);

        if (g.gl.AutoTimePlay)
        {
            PlayerPrefs.SetInt("AUTO_TIME_PLAY", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AUTO_TIME_PLAY", 0);
        }

        if (g.gl.LongContractStartAlarm)
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_START_ALARM", 1);
        }
        else
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_START_ALARM", 0);
        }
        if (g.gl.LongContractCompleteAlarm)
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_COMPLETE_ALARM", 1);
        }
        else
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_COMPLETE_ALARM", 0);
        }
        if (g.gl.LongContractDelayAlarm)
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_DELAY_ALARM", 1);
        }
        else
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_DELAY_ALARM", 0);
        }
        if (g.gl.LongContractNonStartAlarm)
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_NON_START_ALARM", 1);
        }
        else
        {
            PlayerPrefs.SetInt("LONG_CONTRACT_NON_START_ALARM", 0);
        }

        if (g.gl.ShowSpaceUserShip)
        {
            PlayerPrefs.SetInt("SHOW_SPACE_USER_SHIP", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SHOW_SPACE_USER_SHIP", 0);
        }

        if (QualitySettings.GetQualityLevel() != g.gl.GraphicLevel)
        {
            QualitySettings.SetQualityLevel(g.gl.GraphicLevel);
        }
    }

    /// <summary>
    /// Only records the chosen level and redraws; the quality level itself is applied in
    /// saveOption.
    /// </summary>
    public void OnGraphic(int btn_idx)
    {
        g.gl.GraphicLevel = btn_idx;
        updateView();
    }
    /// <summary>
    /// Toggles music. Turning it off sets the volume and slider to 0 and pauses the music; turning
    /// it on sets full volume 1.0 and starts music through PlayBGM(1, false).
    /// </summary>
    public void OnBGM()
    {
        if (g.gl.OnBGM == 1)
        {
            g.gl.OnBGM = 0;
            float _volume = 0.0f;
            sliderBGM.value = _volume;
            g.gl.VolumeBGM = _volume;
            g.gl.PauseBGM();
        }
        else
        {
            g.gl.OnBGM = 1;
            float _volume = 1.0f;
            sliderBGM.value = _volume;
            g.gl.VolumeBGM = _volume;
            g.gl.PlayBGM(1, false);
        }
        updateView();
    }
    /// <summary>
    /// Toggles effect sound the same way but does not start or stop any audio. The burst particle
    /// scripts read g.gl.VolumeEffect in their own Awake, so a change reaches them only when they
    /// are next created.
    /// </summary>
    public void OnEffect()
    {
        if (g.gl.OnEffect == 1)
        {
            g.gl.OnEffect = 0;
            float _volume = 0.0f;
            sliderEffect.value = _volume;
            g.gl.VolumeEffect = _volume;
        }
        else
        {
            g.gl.OnEffect = 1;
            float _volume = 1.0f;
            sliderEffect.value = _volume;
            g.gl.VolumeEffect = _volume;
        }
        updateView();
    }

    /// <summary>
    /// Runs when the music slider moves and handles three cases. At or below float.Epsilon while
    /// music is on, it defers to OnBGM, which switches music off and zeroes the volume. Above
    /// float.Epsilon while music is off, it switches music on at the slider's volume. Otherwise
    /// only the volume changes, and the speaker plays at half the stored value, so a slider at 0.8
    /// gives 0.4.
    /// </summary>
    public void OnBGMVolume()
    {
        if (g.gl.OnBGM == 1 && sliderBGM.value <= float.Epsilon)
        {
            OnBGM();
        }
        else if (g.gl.OnBGM == 0 && sliderBGM.value > float.Epsilon)
        {
            g.gl.OnBGM = 1;
            g.gl.VolumeBGM = sliderBGM.value;
            g.gl.PlayBGM(1, false);
            updateView();
        }
        else
        {
            g.gl.VolumeBGM = sliderBGM.value;
            g.gl.SpeakerBGM.volume = (g.gl.VolumeBGM * 0.5f);

            updateView();
        }
    }

    /// <summary>
    /// Handles the same three cases for effect sound. No speaker is updated here, only the stored
    /// volume and the view.
    /// </summary>
    public void OnEffectVolume()
    {
        if (g.gl.OnEffect == 1 && sliderEffect.value <= float.Epsilon)
        {
            OnEffect();
        }
        else if (g.gl.OnEffect == 0 && sliderEffect.value > float.Epsilon)
        {
            g.gl.OnEffect = 1;
            g.gl.VolumeEffect = sliderEffect.value;
            updateView();
        }
        else
        {
            g.gl.VolumeEffect = sliderEffect.value;
            updateView();
        }
    }

    public void OnAutoPlay()
    {
        g.gl.AutoTimePlay = !g.gl.AutoTimePlay;
        updateView();
    }

    /// <summary>
    /// Shows or hides the language chooser; the choice itself is handled in OnLanguage.
    /// </summary>
    public void OnSetLang()
    {
        if (FrameLang.activeSelf)
        {
            FrameLang.SetActive(false);
        }
        else
        {
            FrameLang.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the chooser. Only when a different language is picked does it store the language,
    /// save all settings at once and reload the language data. If a game timer exists, it then has
    /// the timer update play time and log in again. Picking the current language changes nothing
    /// else.
    /// </summary>
    public void OnLanguage(int btn_idx)
    {
        FrameLang.SetActive(false);
        updateView();

        if (btn_idx != g.gl.Language)
        {
            g.gl.Language = btn_idx;
            saveOption();
            g.gl.SetLanguageData(g.gl.Language);

            if (g.game_timer != null)
            {
                g.game_timer.UpdatePlayTimeAndRelogin();
            }
        }
    }

    public void OnShowOtherShip()
    {
        // This toggle and the alarm toggles below only flip a g.gl flag and call updateView. The
        // values are saved by saveOption when the panel closes.
        g.gl.ShowSpaceUserShip = !g.gl.ShowSpaceUserShip;
        updateView();
    }

    public void OnLongContractStartAlarm()
    {
        g.gl.LongContractStartAlarm = !g.gl.LongContractStartAlarm;
        updateView();
    }
    public void OnLongContractCompleteAlarm()
    {
        g.gl.LongContractCompleteAlarm = !g.gl.LongContractCompleteAlarm;
        updateView();
    }
    public void OnLongContractDelayAlarm()
    {
        g.gl.LongContractDelayAlarm = !g.gl.LongContractDelayAlarm;
        updateView();
    }
    public void OnLongContractNonStartAlarm()
    {
        g.gl.LongContractNonStartAlarm = !g.gl.LongContractNonStartAlarm;
        updateView();
    }

	public void OnShowGameTip()
	{
		// Writes 0 directly to PlayerPrefs for each listed game-tip key, bypassing saveOption, and
		// does not redraw the view.
		PlayerPrefs.SetInt("GAME_TIP_10", 0);
		PlayerPrefs.SetInt("GAME_TIP_106", 0);
		PlayerPrefs.SetInt("GAME_TIP_107", 0);
		PlayerPrefs.SetInt("GAME_TIP_110", 0);

		PlayerPrefs.SetInt("GAME_TIP_120", 0);
		PlayerPrefs.SetInt("GAME_TIP_121", 0);
		PlayerPrefs.SetInt("GAME_TIP_122", 0);
		PlayerPrefs.SetInt("GAME_TIP_123", 0);
		PlayerPrefs.SetInt("GAME_TIP_124", 0);
		PlayerPrefs.SetInt("GAME_TIP_125", 0);
		PlayerPrefs.SetInt("GAME_TIP_126", 0);
	}

    public void OnClose()
    {
        // Saves first so the settings persist after the panel is destroyed. It then notifies the
        // game manager with this object's instance ID and, when g.gm_mgr exists, applies the
        // other-ship visibility setting immediately.
        saveOption();
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);

        if (g.gm_mgr != null)
        {
            g.gm_mgr.ShowSpaceUserShip(g.gl.ShowSpaceUserShip);
        }

        Destroy(gameObject);
    }
}
