/*
 * Removes from a string every character a user name may not hold, testing each character on its
 * own with FormatString.IsAvailName.
 */
namespace ChatFilter
{
    public static class BanWordFilter
    {
        // keeps the letters a user name may hold (FormatString.IsAvailName), drops the rest
        public static string FilterSpChar(string strtext)
        {
            // Null and empty input come back as given.
            if (string.IsNullOrEmpty(strtext))
            {
                return strtext;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(strtext.Length);
            for (int i = 0; i < strtext.Length; i++)
            {
                // Each UTF-16 char is tested alone, so a character outside the basic plane is
                // tested as two separate halves.
                if (FormatString.IsAvailName(strtext[i].ToString()))
                {
                    sb.Append(strtext[i]);
                }
            }
            return sb.ToString();
        }
    }
}
