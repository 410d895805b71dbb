/*
 * Shows a gem and coin amount on two labels and, when clicked, passes that pair to a handler
 * supplied through either SetupPackage overload, which must run before any click.
 */
using UnityEngine;

public class TransferPackage : MonoBehaviour
{
    [SerializeField]
    private UILabel gemsLabel;
    [SerializeField]
    private UILabel coinsLabel;

    public delegate void TransferHandler(int gemNum, int coinNum);
    public TransferHandler transferHandler;

    public int gemNum;
    public int coinNum;

    public void SetupPackage(int pGemNum, int pCoinNum, TransferHandler tHandler)
    {
        gemNum = pGemNum;
        coinNum = pCoinNum;
        gemsLabel.text = gemNum.ToString();
        coinsLabel.text = coinNum.ToString();

        transferHandler = tHandler;
    }

    public void SetupPackage(Definition packageDef, TransferHandler tHandler)
    {
        gemsLabel.text = packageDef.GetAttributeValue("price");
        coinsLabel.text = packageDef.GetAttributeValue("quantity");

        // The counts are parsed back from the label text, so "price" and "quantity" must hold
        // integer strings such as "50", or int.Parse throws.
        gemNum = int.Parse(gemsLabel.text);
        coinNum = int.Parse(coinsLabel.text);

        transferHandler = tHandler;

    }

    void OnClick()
    {
        transferHandler(gemNum, coinNum);
    }

}// end of class
