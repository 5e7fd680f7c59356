/*
 * Sign-in picture rows keyed by ID, each with a time window, a picture type, an advert image and
 * its position values.
 */
using Logic;

class ConfigSignInPicLine
{
    public int ID;
    public int TimeStart;
    public int TimeEnd;
    public string PicType;
    public string AdvertPic;
    public float[] PicPos;
}
class ConfigSignInPic : Logic.ConfigTextKey<ConfigSignInPicLine, int>
{
    public ConfigSignInPic()
        : base("ID")
    {
    }
}
