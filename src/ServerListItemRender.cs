/*
 * Row renderer for a server entry. It shows the name, always hides the status icon and shows the
 * value icon, and turns the numeric icon code into a one-character coloured tip.
 */
using UnityEngine.UI;

class ServerListItemRender : ItemRender
{
    Text _name_txt;
    Image _status_ico;
    Image _value_ico;
    Text _tips_txt;
    CDict _data;


    public override void Awake()
    {

        _name_txt = transform.Find("name_txt").GetComponent<Text>();
        _status_ico = transform.Find("status_ico").GetComponent<Image>();
        _value_ico = transform.Find("value_ico").GetComponent<Image>();
        _tips_txt = m_tran.Find("tip_txt").GetComponent<Text>();

    }

    protected override void OnSetData(object data)
    {
        
        // Data that is not a CDict leaves the row showing its previous contents.
        _data = data as CDict;
        if (_data == null)
        {
            return;
        }
        _name_txt.text =_data.Str("name","");
        _status_ico.enabled = false;
        _value_ico.enabled = true;
        // The tip is cleared first, so code 1 and any code outside 0 to 6 leave it empty with the
        // previous colour. An absent icon reads as 0 and takes the first case.
        _tips_txt.text = "";
        switch (_data.Int("icon", 0))
        {
            case 0://停
                _tips_txt.text = "停"; 
                _tips_txt.color = new UnityEngine.Color32(0, 0, 0, 255);
                break;
            case 1://none
                _tips_txt.text = "";   
                break;
            case 2://热
                _tips_txt.text = "热";
                _tips_txt.color = new UnityEngine.Color32(255, 119, 0, 255);
                break;
            case 3://满
                _tips_txt.text = "满"; 
                _tips_txt.color = new UnityEngine.Color32(255, 0, 0, 255);
                break;
            case 4://新
                _tips_txt.text = "新"; 
                _tips_txt.color = new UnityEngine.Color32(0, 255, 23, 255);
                break;
            // Codes 4 and 5 show the same character and differ only in colour.
            case 5://新2
                _tips_txt.text = "新";        
                _tips_txt.color = new UnityEngine.Color32(100, 170, 100, 255);
                break;
            case 6://维
                _tips_txt.text = "维";
                _tips_txt.color = new UnityEngine.Color32(255, 255, 0, 255);
                break;
            default:
                _tips_txt.text = "";
                break;
        }
    }
}
