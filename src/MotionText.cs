//================================================
//时间：2016年1月26日
//文件：MotionText.cs
//说明：表情文本组件
//================================================
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Text))]
public class MotionText : MonoBehaviour
{
    /// <summary>
    /// Motions reserve horizontal space with runs of this character wrapped in a fully transparent
    /// color, so the text flows around the image without the character being visible.
    /// </summary>
    private const string OCCUPY_CHAR = "_";
    private const string OCCUPY_PRE_STR = "<color='#00000000'>";
    private const string OCCUPY_SUF_STR = "</color>";

    /// <summary>
    /// Only matches brackets written by OnMatchLinkKey (marked by an empty bold tag), so literal
    /// brackets in the message are skipped; the loop below pairs matches and entries by order.
    /// </summary>
    private const string REGEX_MATCH_LINK = @"\[<b></b>.*?\]";
    /// <summary>
    /// Finds the underscore runs inside the transparent color tags, allowing newlines between a tag
    /// and its run.
    /// </summary>
    private const string REGEX_MATCH_OCCUPY = @"(?<=<color='#00000000'>\n*)_+(?=\n*</color>)";

    /// <summary>
    /// The sprite cache is static, so it is shared by every instance.
    /// </summary>
    private static Sprite m_motion_sprite;
    private static Sprite m_motion_vip_sprite;
    private static ConfigMiscLine m_motion_info;

    /// <summary>
    /// Motion keys in the order their underscore runs appear in the text; the passes in Create pair
    /// the n-th run with the n-th key.
    /// </summary>
    private readonly List<string> m_motionList = new List<string>();
    private readonly List<GameObject> m_imageList = new List<GameObject>();
    /// <summary>
    /// One entry per link, in text order, holding the link key and the hit-area objects created for
    /// it; the index also appears in each object's name.
    /// </summary>
    private readonly List<KeyValue<string, List<GameObject>>> m_link_list = new List<KeyValue<string, List<GameObject>>>();

    private Text m_text;
    private float m_occupyPixelWidth;

    private int m_maxImageSize;
    public int MaxImageSize
    {
        get { return m_maxImageSize; }
        set { m_maxImageSize = value; }
    }

    #region 初始化
    public void Create(System.Action<string> link_callback=null,string txtContent = null, string userName = null)
    {
        // ClearLinks sets the callback to null, so the new callback has to be assigned after it.
        ClearLinks();
        ClearImages();
        m_motionList.Clear();    
        m_OnLinkCallBack = link_callback;
        m_text = GetComponent<Text>();


        //计算占位符的宽度
        TextGenerator generator = m_text.cachedTextGeneratorForLayout;
        TextGenerationSettings settings = m_text.GetGenerationSettings(m_text.rectTransform.sizeDelta);
        m_occupyPixelWidth = generator.GetPreferredWidth(OCCUPY_CHAR, settings);

        string m_textContent;
        if (!string.IsNullOrEmpty(txtContent))
        {
            m_textContent = txtContent;
        }
        else
        {
            m_textContent = m_text.text;
        }
        // ReplaceText fills m_motionList and m_link_list through its match callbacks, so it has to
        // run before the layout passes that index into them.
        string replaceText = ReplaceText(m_textContent);
        m_text.text = replaceText;
        generator.Populate(m_text.text, settings);

        //根据表情长度插入换行符
        Match match = Regex.Match(m_text.text, REGEX_MATCH_OCCUPY);
        int addCount = 0;
        while (match.Success)
        {
            // addCount shifts indices found in the text before insertion by the number of newlines
            // added since.
            int charIndex = match.Index + addCount;
            IList<UILineInfo> lines = m_text.cachedTextGeneratorForLayout.lines;
            for (int i = 0; i < lines.Count; i++)
            {
                int lineIndex = lines[i].startCharIdx;
                if (lineIndex > charIndex && lineIndex <= charIndex + match.Value.Length)
                {
                    // When a line break falls inside an underscore run, a newline is inserted in
                    // front of its color tag so the whole run moves to the next line. The layout
                    // is then regenerated so the line data stays current.
                    m_text.text = m_text.text.Insert(charIndex - OCCUPY_PRE_STR.Length, "\n");
                    addCount += 1;
                    generator.Populate(m_text.text, settings);
                }
            }
            match = match.NextMatch();
        }

        //根据表情是否大于行高插入换行符
        Dictionary<int, float> maxMotionHeightDict = new Dictionary<int, float>();
        int motionIndex = 0;
        match = Regex.Match(m_text.text, REGEX_MATCH_OCCUPY);
        IList<UILineInfo> lines2 = m_text.cachedTextGeneratorForLayout.lines;
        while (match.Success)
        {
            // Records, for each line, the height of the tallest motion sprite placed on it.
            int lineIndex = GetLineIndex(lines2, match.Index);
            if (!maxMotionHeightDict.ContainsKey(lineIndex))
            {
                maxMotionHeightDict[lineIndex] = 0;
            }

            Sprite sprite = GetMotionSprite(m_motionList[motionIndex]);
            if (sprite != null && sprite.rect.height > maxMotionHeightDict[lineIndex])
            {
                maxMotionHeightDict[lineIndex] = sprite.rect.height;
            }
            motionIndex += 1;
            match = match.NextMatch();
        }
        // Newlines are inserted from the last line to the first, so each insertion leaves the
        // start indices of earlier lines valid. One fewer newline is added when the line already
        // follows a newline or starts the text.
        for (int i = lines2.Count - 1; i >= 0; i--)
        {
            if (maxMotionHeightDict.ContainsKey(i))
            {
                int index = lines2[i].startCharIdx;
                int offset = 0;
                if (index == 0 || m_text.text[index - 1] == '\n')
                {
                    offset = -1;
                }
                m_text.text = m_text.text.Insert(index, GetEnterByHeight(maxMotionHeightDict[i], offset));
            }
        }

        //创建图片
        generator.Populate(m_text.text, settings);
        match = Regex.Match(m_text.text, REGEX_MATCH_OCCUPY);
        motionIndex = 0;
        while (match.Success)
        {
            // The x value is the midpoint of the run: half of the first cursor plus the last
            // cursor plus one occupy width. The y value is the run's cursor height less one font
            // size; the image pivot sits at its bottom.
            Vector2 left = generator.characters[match.Index].cursorPos / m_text.pixelsPerUnit;
            Vector2 right = generator.characters[match.Index + match.Value.Length - 1].cursorPos / m_text.pixelsPerUnit;            
            CreateMotion(m_motionList[motionIndex], new Vector2(0.5f * (left.x + right.x + m_occupyPixelWidth), left.y - m_text.fontSize));
            match = match.NextMatch();
            motionIndex += 1;
        }

        //添加超链接
        if (m_OnLinkCallBack != null)
        {
            match = Regex.Match(m_text.text, REGEX_MATCH_LINK);
            IList<UILineInfo> lines = generator.lines;
            int link_index = 0;
            float con_width = m_text.rectTransform.sizeDelta.x;
            float center_x = con_width * m_text.rectTransform.pivot.x;
            // Links are paired with the bracket matches by order. Links with an empty key advance
            // the index but get no hit area.
            while (match.Success && link_index < m_link_list.Count)
            {
                KeyValue<string, List<GameObject>> link = m_link_list[link_index];
                if (!string.IsNullOrEmpty(link.key))
                {
                    int startLineIndex = GetLineIndex(lines, match.Index);
                    int endLineIndex = GetLineIndex(lines, match.Index + match.Value.Length - 1);
                    Vector2 left = generator.characters[match.Index].cursorPos / m_text.pixelsPerUnit;
                    Vector2 right = generator.characters[match.Index + match.Value.Length - 1].cursorPos / m_text.pixelsPerUnit;
                        
                    // Each line a link spans gets its own transparent Image as a click area. The
                    // first line starts at the link's left edge, the last ends at its right
                    // cursor, and any middle line covers the full width.
                    for (int i = startLineIndex; i <= endLineIndex; i++)
                    {
                        //将超链接文本划分多个图片组合大小来响应
                        Image link_obj = new GameObject("link_" + link_index).AddComponent<Image>();
                        link.value.Add(link_obj.gameObject);
                        link_obj.color = new Color(0, 0, 0, 0);                            
                        link_obj.rectTransform.SetParent(this.transform, false);
                        link_obj.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                        link_obj.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                        link_obj.rectTransform.pivot = new Vector2(0, 1);
                        float link_width = con_width;
                        if (i == startLineIndex)
                        {
                            // Example: width 400 with pivot 0.5 gives center_x 200. A one-line
                            // link with left.x -50 and right.x 30 is 400 - 150 - 170 = 80 wide,
                            // which is right.x - left.x.
                            link_width -= center_x + left.x;
                        }
                        if (i == endLineIndex)
                        {
                            link_width -= (con_width - (center_x + right.x));
                        }
                        // Areas are at least 38 wide and at least one font size tall, so short
                        // links can still be clicked.
                        link_obj.rectTransform.sizeDelta = new Vector2(Mathf.Max(link_width,38), Mathf.Max(lines[i].height,m_text.fontSize));
                        link_obj.rectTransform.localPosition = left;
                        UGUIClickHandler.Get(link_obj.gameObject).onPointerClick += OnLinkClick;
                        // Following lines start at the left edge of the text and one line height
                        // lower.
                        left = new Vector2(-center_x, left.y - lines[i].height);
                    }
                }
                match = match.NextMatch();
                link_index += 1;
            }
        }
    }

    public string ReplaceText(string input)
    {
        string output = input;
        // Replaces # plus two digits with underscore runs; the lookbehind skips color codes
        // written as '#..' so the occupy tags are not matched. Motions run before links.
        output = Regex.Replace(output, @"(?<!')#(\d{2})", OnMatchMotionKey);
        // Handles both <a=key>text</a> and <a>text</a>; the second form records an empty key.
        output = Regex.Replace(output, @"<a=?(.*?)>(.*?)</a>", OnMatchLinkKey);
        return output;
    }
    #endregion

    #region 链接响应
    System.Action<string> m_OnLinkCallBack;
    void OnLinkClick(GameObject target, PointerEventData eventData)
    {
        Logger.Log("点击文本超链接：{0}", target.name);
        if (m_OnLinkCallBack != null)
        {
            // The index comes from the object name: "link_3" gives 3.
            int index = int.Parse(target.name.Substring(target.name.LastIndexOf("_") + 1));
            if (index < m_link_list.Count && !string.IsNullOrEmpty(m_link_list[index].key))
            {
                m_OnLinkCallBack(m_link_list[index].key);
            }
        }
    }
    void ClearLinks()
    {
        foreach (var item in m_link_list)
        {
            foreach (GameObject go in item.value)
            {
                Destroy(go.gameObject);
            }
            item.value.Clear();
        }
        m_link_list.Clear();
        m_OnLinkCallBack = null;
    }
    #endregion

    #region 匹配响应
    string OnMatchLinkKey(Match match)
    {
        // The key is recorded in text order, and the visible text is wrapped in the marked
        // brackets that REGEX_MATCH_LINK looks for.
        string linkKey = match.Groups[1].Value;
        m_link_list.Add(new KeyValue<string, List<GameObject>>(linkKey, new List<GameObject>()));
        return "[<b></b>" + match.Groups[2].Value + "]";
    }

    string OnMatchMotionKey(Match match)
    {
        string motionKey =  match.Groups[1].Value;
        Sprite sprite = GetMotionSprite(motionKey);
        if (sprite != null)
        {
            // A key is recorded only when a sprite exists. Keys without a sprite keep their
            // original text and get no underscore run.
            m_motionList.Add(motionKey);
            return GetOccupyByWidth(sprite.rect.width);
        }
        else
        {
            return match.Groups[0].Value;
        }
    }
    #endregion

    #region 表情图片
    private Sprite GetMotionSprite(string motionKey)
    {
        // The base sprite is cached in a static field on first use; the sprite returned below is
        // loaded on each call.
        if (m_motion_sprite == null)
        {
            m_motion_sprite = ResourceManager.LoadSprite("Common", "motion");
        }

        int num;
        // A key that fails to parse leaves num at 0.
        int.TryParse(motionKey, out num);

        if (num == 98)
        {
            return ResourceManager.LoadSprite("Common", "voice_0");
        }

        // The key is split into its tens and ones digits: 7 gives "07", so "motion_hero_card07" is
        // loaded.
        string motion_hero_card_vip_key = string.Format("{0}{1}", (num / 10), (num) % 10);        
        m_motion_vip_sprite = ResourceManager.LoadSprite("Common", "motion_hero_card"+motion_hero_card_vip_key);
        return m_motion_vip_sprite;
    }

    private void CreateMotion(string motionKey, Vector2 pos)
    {
        GameObject motion = new GameObject("motion" + motionKey);
        RectTransform rect = motion.AddComponent<RectTransform>();
        rect.SetParent(this.transform, false);
        rect.pivot = new Vector2(0.5f, 0);
        // Placed two units below the computed point, with a bottom-center pivot.
        rect.localPosition = pos - 2 * Vector2.up;
        Image image = motion.AddComponent<Image>();
        image.SetSprite(GetMotionSprite(motionKey));

        if (m_maxImageSize > 0)
        {
            
            //约束图片的大小为行高大小，等比例缩小,内置的表情尺寸大小不一致，统一约束在当前行高之内
            float height = image.sprite.rect.height;
            float width = image.sprite.rect.width;
            // The longer side is scaled down to the maximum while keeping the aspect ratio: a
            // 32x64 sprite with a maximum of 40 becomes 20x40. Sprites that already fit keep their
            // native size.
            if (height > width)
            {
                if (height > m_maxImageSize)
                {
                    image.rectTransform.sizeDelta = new Vector2(width * m_maxImageSize / height, m_maxImageSize);
                }
                else
                {
                    image.SetNativeSize();
                }
            }
            else
            {
                if (width > m_maxImageSize)
                {
                    image.rectTransform.sizeDelta = new Vector2(m_maxImageSize, height * m_maxImageSize / width);
                }
                else
                {
                    image.SetNativeSize();
                }
            }
        }
        else
        {
            image.SetNativeSize();
        }
        
        m_imageList.Add(motion);
    }

    /// <summary>
    /// Depends on m_text and m_occupyPixelWidth set in Create. Example: width 40 and occupy width
    /// 10 at 1 pixel per unit give 4 underscores; with a maximum of 32, ceil(3.2) still gives 4.
    /// </summary>
    public string GetOccupyByWidth(float spriteWidth)
    {
        if (m_maxImageSize != 0)
        {
            spriteWidth = Mathf.Min(spriteWidth, m_maxImageSize);
        }
        int occupyCount = Mathf.CeilToInt(spriteWidth / (m_occupyPixelWidth / m_text.pixelsPerUnit));
        if (occupyCount > 0)
        {
            string occupy = OCCUPY_PRE_STR;
            for (int i = 0; i < occupyCount; i++)
            {
                occupy += OCCUPY_CHAR;
            }
            occupy += OCCUPY_SUF_STR;
            return occupy;
        }       
        return "";
    }

    private string GetEnterByHeight(float spriteHeight,int offset)
    {
        if (m_maxImageSize != 0)
        {
            spriteHeight = Mathf.Min(spriteHeight, m_maxImageSize);
        }
        // Height 48 at font size 20 rounds to 2 newlines, or 1 with an offset of -1. When the
        // count plus the offset is 0, nothing is inserted.
        int enterCount = Mathf.RoundToInt(spriteHeight / m_text.fontSize);
        if (enterCount > 0)
        {
            string enter = "";            
            for (int i = 0; i < enterCount+offset; i++)
            {
                enter += "\n";
            }
            return enter;
        }
        return "";        
    }
    
    private int GetLineIndex(IList<UILineInfo> lines, int charIndex)
    {
        if (lines.Count == 0)
        {
            return 0;
        }
            
        for (int i = 0; i < lines.Count - 1; i++)
        {
            if (charIndex >= lines[i].startCharIdx && charIndex < lines[i + 1].startCharIdx)
            {
                return i;
            }
        }
        return lines.Count - 1;
    }

    void ClearImages()
    {
        // Destroys the motion images from the previous build.
        for (int i = 0; i < m_imageList.Count; i++)
        {
            Destroy(m_imageList[i]);
        }
    }
    #endregion
}
