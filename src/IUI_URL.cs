/// <summary>
/// UI = User Interface
/// URL = Uniform Resource Locator
/// 
/// URLティックの遷移論理インターフェース
/// 
/// </summary>
public interface IUI_URL
{
    #region Public Method

    /// <summary>
    /// Returns nothing, so callers cannot learn from the call whether it succeeded.
    /// </summary>
    void Go(string parent, string url, CSON cson);

    #endregion

}
