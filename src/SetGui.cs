/*
 * Turns a Button on or off by toggling the component's enabled flag and tinting its image white or
 * gray to match.
 */
using UnityEngine;
using UnityEngine.UI;

public static class SetGui
{
    public static void SetButtonEnable(Button _button)
    {
        _button.enabled = true;
        _button.image.color = Color.white;
    }

    public static void SetButtonDisable(Button _button)
    {
        _button.enabled = false;
        _button.image.color = Color.gray;
    }

    public static void SetButton(Button _button, bool flag)
    {
        if (flag)
            SetButtonEnable(_button);
        else
            SetButtonDisable(_button);
    }
};
