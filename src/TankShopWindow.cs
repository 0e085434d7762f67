/*
 * Shows the selected tank's name through Localizator; a name with no entry is shown unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankShopWindow : MonoBehaviour
{
    public Text TankName;

    public void ShowCurrentTank()
    {
        TankName.text = Localizator.s(TankParamsList.GetTank(StaticData.PlayerParams.TankID).Name);
    }
}
