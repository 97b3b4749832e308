namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// Helpers shared by the SDK's libraries.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 获取以分隔符分开的"key=value"文本里的值
        /// </summary>
        /// <param name="text">e.g. "BaseUrl=...&amp;Domain=..."</param>
        /// <param name="key"></param>
        /// <param name="separator"></param>
        /// <returns>The text after the first '=' of the first pair named key; "" when there is none.</returns>
        public static string GetValue(string text, string key, char separator)
        {
            foreach (string pair in text.Split(new char[] { separator }))
            {
                int index = pair.IndexOf('=');
                if (index != -1 && pair.Substring(0, index) == key)
                {
                    return pair.Substring(index + 1);
                }
            }
            return string.Empty;
        }
    }
}
