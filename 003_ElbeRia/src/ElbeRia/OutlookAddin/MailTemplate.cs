/*
 * Fills mail bodies from templates stored in an XML embedded resource named after this type.
 * Callers set SenderName, SenderAddress, DownloadLink and Files, call BuildSendFilesEmail or
 * BuildRequestFilesEmail, and then read TextProcessed and HtmlProcessed. Each build deserializes a
 * second MailTemplate from the resource to get the template strings. Those four templates are the
 * only properties that are not marked XmlIgnore. ReplaceMailFields then swaps each <<Name>>
 * placeholder for the value of the public instance property of that name on this object.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace ElbeRia.OutlookAddin
{
	[ComVisible(false)]
	public class MailTemplate
	{
		private string _senderName;
		private string _senderAddress;
		private string _downloadLink;
		private string _files;

		private string _sendFilesHtmlTemplate;
		private string _sendFilesTextTemplate;

		private string _requestFilesHtmlTemplate;
		private string _requestFilesTextTemplate;

		/// <summary>
		/// The two outputs are written only by the build methods through their private setters and
		/// stay null until a build runs.
		/// </summary>
		private string _htmlProcessed;
		private string _textProcessed;
		//*********************************************************************
		//Function:	 	MailTemplate
		//Description:	Default Constructor
		public MailTemplate()
		{
		}
		//*********************************************************************
		//Function:	 	SenderName
		//Description:	gets/sets the SenderName
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String SenderName
		{
			get { return (_senderName); }
			set { _senderName = value; }
		}
		//*********************************************************************
		//Function:	 	SenderAddress
		//Description:	gets/sets the SenderAddress
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String SenderAddress
		{
			get { return (_senderAddress); }
			set { _senderAddress = value; }
		}
		//*********************************************************************
		//Function:	 	DownloadLink
		//Description:	gets/sets the DownloadLink
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String DownloadLink
		{
			get { return (_downloadLink); }
			set { _downloadLink = value; }
		}
		//*********************************************************************
		//Function:	 	Files
		//Description:	gets/sets the Files
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String Files
		{
			get { return (_files); }
			set { _files = value; }
		}

		public String SendFilesHtmlTemplate
		{
			get { return (_sendFilesHtmlTemplate); }
			set { _sendFilesHtmlTemplate = value; }
		}
		public String SendFilesTextTemplate
		{
			get { return (_sendFilesTextTemplate); }
			set { _sendFilesTextTemplate = value; }
		}

		public String RequestFilesHtmlTemplate
		{
			get { return (_requestFilesHtmlTemplate); }
			set { _requestFilesHtmlTemplate = value; }
		}
		public String RequestFilesTextTemplate
		{
			get { return (_requestFilesTextTemplate); }
			set { _requestFilesTextTemplate = value; }
		}
		//*********************************************************************
		//Function:	 	HtmlProcessed
		//Description:	gets the HtmlProcessed
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String HtmlProcessed
		{
			get { return (_htmlProcessed); }
		}
		private void SetHtmlProcessed(String value)
		{
			_htmlProcessed = value;
		}
		//*********************************************************************
		//Function:	 	TextProcessed
		//Description:	gets the TextProcessed
		//Throws:	No Exceptions
		[XmlIgnore()]
		public String TextProcessed
		{
			get { return (_textProcessed); }
		}
		private void SetTextProcessed(String value)
		{
			_textProcessed = value;
		}

		public void BuildSendFilesEmail()
		{
			// The resource name is the type's full name plus ".xml", so renaming or moving the
			// class also requires renaming the embedded resource.
			Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType().FullName + ".xml");
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(MailTemplate));
				MailTemplate tmpl = xmlSerializer.Deserialize(resStream) as MailTemplate;

				// The text body is filled before Files is changed, so it keeps the original
				// newlines.
				SetTextProcessed(ReplaceMailFields(tmpl.SendFilesTextTemplate));

				// Files is saved here and restored after the HTML pass, because the HTML body
				// needs line breaks while the text body and callers need the original value; for
				// example, "a.txt\nb.txt" becomes "a.txt<br />b.txt" only for the HTML pass.
				String files = Files;

				if (!String.IsNullOrEmpty(Files))
				{
					Files = Regex.Replace(Files, @"\n", "<br />");
				}
				SetHtmlProcessed(ReplaceMailFields(tmpl.SendFilesHtmlTemplate));

				// Restoring Files leaves the property as the caller set it, so a second build does
				// not double-convert line breaks.
				Files = files;
			}
			finally
			{
				resStream.Close();
			}
		}

		/// <summary>
		/// Follows the same order and Files round-trip as BuildSendFilesEmail but uses the request
		/// templates.
		/// </summary>
		public void BuildRequestFilesEmail()
		{
			Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType().FullName + ".xml");
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(MailTemplate));
				MailTemplate tmpl = xmlSerializer.Deserialize(resStream) as MailTemplate;

				SetTextProcessed(ReplaceMailFields(tmpl.RequestFilesTextTemplate));

				String files = Files;

				if (!String.IsNullOrEmpty(Files))
				{
					Files = Regex.Replace(Files, @"\n", "<br />");
				}
				SetHtmlProcessed(ReplaceMailFields(tmpl.RequestFilesHtmlTemplate));

				Files = files;
			}
			finally
			{
				resStream.Close();
			}
		}

		//*********************************************************************
		//Function:	 	ReplaceMailFields
		//Description:	Processes local fields in string
		//Returns:		String
		private String ReplaceMailFields(String text)
		{
			String replaceText = text;
			// Matches << followed by letters (the character class also admits commas) and then >>;
			// a text that is null reaches Regex.Matches unchanged.
			MatchCollection m = Regex.Matches(text, @"\<\<([a-z,A-Z]*)\>\>");

			// Going from the last match to the first keeps each earlier match's Index valid,
			// because every replacement changes only the text after it.
			for (Int32 i = m.Count - 1; i >= 0; i--)
			{
				Match curMatch = m[i];
				// Drops the two angle brackets on each side, so "<<Files>>" yields "Files".
				String fieldName = curMatch.Value.Substring(2, curMatch.Value.Length - 4);
				PropertyInfo pi = GetType().GetProperty(fieldName, BindingFlags.Instance | BindingFlags.Public);
				// A placeholder with no matching public property stays in the text unchanged.
				if (pi != null)
				{
					// String.Concat turns a null property value into an empty string, so unset
					// fields vanish rather than print "null".
					String repString = String.Concat(pi.GetValue(this, null));
					replaceText = replaceText.Remove(curMatch.Index, curMatch.Length).Insert(curMatch.Index, repString);
				}
			}

			return (replaceText);
		}
	}
}
