/*
 * A confirmation dialog that keeps its OK button disabled until the user types an accepted "yes".
 * The caller picks the wording with UpdateView and attaches its own handlers through
 * AddCofirmListener and AddCancelListener. Both close paths destroy the object, and OnDestroy then
 * clears every listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoubleConfirmMessageVC : BaseObject {

	public Button buttonOk, buttonCancel;
	public Text textOk, textCancel;
	public Text textDescription, textCaution, textTitle;
	public InputField inputFieldConfirm;

	
	/// <summary>
	/// OK starts disabled, so the only way to enable it is OnInputEditEnd accepting the typed text.
	/// </summary>
	void Awake() {
		textTitle.text = g.sub_lang.getString ("confirmation");
		textOk.text = g.sub_lang.getString ("confirmation");
		textCancel.text = g.sub_lang.getString ("cancel");
		SetGui.SetButtonDisable (buttonOk);
	}
	
	void OnDestroy() {
		buttonOk.onClick.RemoveAllListeners ();
		buttonCancel.onClick.RemoveAllListeners ();
	}
	
	/// <summary>
	/// Only 0, 1 and 2 select a text set. Any other value leaves the description and caution texts
	/// unchanged.
	/// </summary>
	public void UpdateView(int confirm_type) {
		if (confirm_type == 0) {
			textDescription.text = g.sub_lang.getString ("copy_social_account_description");
			textCaution.text = g.sub_lang.getString ("copy_social_account_caution");
		} else if (confirm_type == 1) {
			textDescription.text = g.sub_lang.getString ("new_game_description");
			textCaution.text = g.sub_lang.getString ("new_game_caution");
		} else if (confirm_type == 2) {
			string social_sys = "GooglePlay";
			textDescription.text = g.sub_lang.getString ("register_social_account_description");
			textCaution.text = string.Format(g.sub_lang.getString ("register_social_account_caution"), social_sys);
		}
	}
	
	public void AddCofirmListener(UnityEngine.Events.UnityAction func) {
		buttonOk.onClick.AddListener (func);
	}
	
	public void AddCancelListener(UnityEngine.Events.UnityAction func) {
		buttonCancel.onClick.AddListener (func);
	}
	
	public void OnInputEditEnd() {
		string text = inputFieldConfirm.text;

		// Only these three exact spellings match. For example "yES" or "yes " disables OK and
		// shows toast 15.
		if (text.Equals ("yes") || text.Equals ("Yes") || text.Equals ("YES")) {
			SetGui.SetButtonEnable (buttonOk);
		} else {
			SetGui.SetButtonDisable (buttonOk);
			ShowToastBox(15);
		}
	}

	public void OnClose() {
		Destroy (gameObject);
	}

	public void OnCofirm() {
		Destroy (gameObject);
	}
}
