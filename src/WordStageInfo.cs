/// <summary>
/// A StageInfo that also carries a word string.
/// </summary>
public class WordStageInfo : StageInfo
{
    public string word;
}
