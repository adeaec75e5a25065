/*
 * Draws one row of an alliance contract's contribution ranking, choosing running or previous
 * results by the state view's selected tab. The rank is the row position plus one. Contribution is
 * the member's delivered weight divided by the combined weight of both legs. The running contract
 * uses slots 0 and 1 of g.gl.AllianceContract, and the previous one uses slots 2 and 3. The
 * current user's own row gets a yellow frame, and every other row gets a white one.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceContractStateUnit : ScrollViewUnit
{
    public Image imageFrame;
    public Text textRank;
    public Text textCompanyName;
    public Slider sliderContribution;
    public Text textContainerTraffic;
    public Text textContribution;

    public override void UpdateUnit(int _main_idx) 
    {
        main_idx = _main_idx;

        this.textRank.text = (this.main_idx + 1).ToString();
        if(g.alliance_contract_state_vc.selected_tab == 0)
        {
            this.textCompanyName.text = g.alliance_contract_state_vc.RunningContractStateList[main_idx].company_name;
            // For example, 300 t delivered against two legs of 1000 t each gives a slider value of
            // 0.15 and the text "15.0 %". The slider gets the raw fraction, while the text
            // multiplies it by 100 and shows one decimal.
            this.sliderContribution.value = (float)g.alliance_contract_state_vc.RunningContractStateList[main_idx].complete_weight / (float)(g.gl.AllianceContract[0].weight + g.gl.AllianceContract[1].weight);
            this.textContainerTraffic.text = string.Format("{0} t", Currency.currencyL(g.alliance_contract_state_vc.RunningContractStateList[main_idx].complete_weight));
            this.textContribution.text = string.Format("{0:0.0} %", (float)g.alliance_contract_state_vc.RunningContractStateList[main_idx].complete_weight / (float)(g.gl.AllianceContract[0].weight + g.gl.AllianceContract[1].weight) * 100.0f);

            // Rows are matched to the current user by user_idx, not by company name.
            if(g.alliance_contract_state_vc.RunningContractStateList[main_idx].user_idx == g.gl.User.user_idx)
            {
                this.imageFrame.color = Color.yellow;
            }
            else
            {
                this.imageFrame.color = Color.white;
            }
        }
        else
        {
            this.textCompanyName.text = g.alliance_contract_state_vc.PreviousContractStateList[main_idx].company_name;
            // Previous results divide by the leg weights stored in slots 2 and 3.
            this.sliderContribution.value = (float)g.alliance_contract_state_vc.PreviousContractStateList[main_idx].complete_weight / (float)(g.gl.AllianceContract[2].weight + g.gl.AllianceContract[3].weight);
            this.textContainerTraffic.text = string.Format("{0} t", Currency.currencyL(g.alliance_contract_state_vc.PreviousContractStateList[main_idx].complete_weight));
            this.textContribution.text = string.Format("{0:0.0} %", (float)g.alliance_contract_state_vc.PreviousContractStateList[main_idx].complete_weight / (float)(g.gl.AllianceContract[2].weight + g.gl.AllianceContract[3].weight) * 100.0f);

            if (g.alliance_contract_state_vc.PreviousContractStateList[main_idx].user_idx == g.gl.User.user_idx)
            {
                this.imageFrame.color = Color.yellow;
            }
            else
            {
                this.imageFrame.color = Color.white;
            }
        }        
    }
}
