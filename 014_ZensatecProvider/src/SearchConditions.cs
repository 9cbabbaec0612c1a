namespace Zensatec.Provider
{
    /// <summary>
    /// Defaults are an empty keyword and anime-only search.
    /// </summary>
    public class SearchConditions
    {
        /// <summary>
        /// 关键词
        /// </summary>
        public string Keyword = "";
        /// <summary>
        /// 只搜索动画
        /// </summary>
        public bool OnlyAnime = true;
    }
}
