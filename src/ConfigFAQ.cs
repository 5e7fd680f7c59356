/*
 * Defines question and answer rows keyed by an int Id.
 */
using Logic;

class ConfigFAQLine
{
    public int Id;
    public string Question;
    public string Answer;
}

class ConfigFAQ : ConfigTextKey<ConfigFAQLine, int>
{
    public ConfigFAQ()
        : base("Id")
    {
    }
}
