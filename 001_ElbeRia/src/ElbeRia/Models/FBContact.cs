/*
 * Name and email pair stored in the contacts XML file.
 */
using System;
using System.Xml.Serialization;

namespace ElbeRia.Models
{
	[Serializable]
	[XmlType("FBContact")]
	public class FBContact
	{

		private string contactName;
		private string contactEmail;


		public FBContact()
		{
			Name = string.Empty;
			Email = string.Empty;
		}

		public string Name
		{
			get { return contactName; }
			set { contactName = value; }
		}

		public string Email
		{
			get { return contactEmail; }
			set { contactEmail = value; }
		}
		/// <summary>
		/// Gives 'Name &lt;Email&gt;' when Name has visible text, else the bare Email; contact
		/// search matches against this string.
		/// </summary>
		public override string ToString()
		{
			if (!String.IsNullOrWhiteSpace(Name))
			{
				return string.Format("{0} <{1}>", Name, Email);
			}
			return Email;
		}
	}
}
