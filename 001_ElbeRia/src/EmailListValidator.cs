using System;

public static class EmailListValidator
{
    /// <summary>
    /// Validate multiple email addresses separated by ;
    /// </summary>
    public static bool IsValidAddressList(string contentEmail)
    {
        if (string.IsNullOrEmpty(contentEmail))
            return false;

        //Remove all spaces
        contentEmail = System.Text.RegularExpressions.Regex.Replace(contentEmail, @"\s+", String.Empty);

        var emails = contentEmail.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        if (emails == null || emails.Length == 0)
            return false;

        foreach (var email in emails)
        {
            try
            {
                // The parsed address is thrown away; only a FormatException rejects the list.
                new System.Net.Mail.MailAddress(email);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        return true;
    }
}
