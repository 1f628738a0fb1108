namespace ElbeRia.Templates {
    using System.Linq;
    using System;
    using ElbeRia.Data;
    using ElbeRia.Core;
    using ElbeRia.Models;
    using ElbeRia.Helpers;
    using System.IO;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
    public class UploadItemFileList : UploadItemFileListBase {

        public virtual string TransformText() {
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("<style type=\"text/css\">\r\n" +
                    "th { align: left;  font-size: 9.0pt; font-family: arial; }\r\n" +
                    "td { font-size: 9.0pt; font-family: arial; }\r\n" +
                    "</style>\n<table>\n<tr>\n<th>File Name</th>\n<th>File Size</th>\n</tr>\n");

                    var numberOfFiles = Item.FilesToUpload.Count();
                    for (var i = 0; i < numberOfFiles; i++)
                    {           
            this.Write("\n\t<tr>\n\t<td>");
            this.Write(this.ToStringHelper.ToStringWithCulture(System.IO.Path.GetFileName(Item.FilesToUpload[i].LocalFileName)));
            this.Write("</td>\n\t<td>");
            this.Write(this.ToStringHelper.ToStringWithCulture(Item.FilesToUpload[i].FileSize));
            this.Write("</td>\n\t</tr>\n");
      
                    }               
                
            this.Write("\n</table>\n");
            return this.GenerationEnvironment.ToString();
        }

        private UploadItem _Item;

        public UploadItem Item {
            get {
                return this._Item;
            }
            set {
                this._Item = value;
            }
        }

        public UploadItemFileList(UploadItem uploadItem) { this.Item = uploadItem; }
    }
}
