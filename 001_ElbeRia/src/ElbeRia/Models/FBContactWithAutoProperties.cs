/*
 * Holds a contact's name and email, serialized to XML under the type name FBContact, and formats
 * them as display text.
 */
using System;
using System.Xml.Serialization;

namespace ElbeRia.Models
{
    [Serializable()]
    [XmlType("FBContact")]
    public class FBContact
    {
        public FBContact() {
            this.Name = "";
            this.Email = "";
        }

        public string Name { get; set; }
        public string Email { get; set; }

        public override string ToString() {
            if (!string.IsNullOrWhiteSpace(this.Name)) {
                return String.Format("{0}({1})", this.Name, this.Email);
            } else {
                return this.Email;
            }
        }
    }
}
