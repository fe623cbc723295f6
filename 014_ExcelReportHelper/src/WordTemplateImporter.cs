using System;
using System.IO;
using System.Xml;

namespace Valraria.Data.Import
{
  /// <summary>
  /// Imports Word templates into the template library from
  /// &lt;WordTemplate&gt;&lt;Property name="Template_Name|Template_Desc|Template_File" Value="..."/&gt;...;
  /// the document is read from "Word Templates" under "Server Path UNC" (see <see cref="TemplateLibImport"/>).
  /// </summary>
  public class WordTemplateImporter
  {
    public AddressBookMaster AbMaster { get; private set; }
    public String LoginString { get; private set; }

    public WordTemplateImporter( AddressBookMaster abMaster, String loginString )
    {
      AbMaster = abMaster;
      LoginString = loginString;
    }

    public void ImportXML( XmlDocument xmlDoc )
    {
      XmlNodeList templates = xmlDoc.GetElementsByTagName( "WordTemplate" );
      string owner = TemplateLibImport.MasterKey( AbMaster, LoginString );
      DocumentAccess docAccess = AbMaster.CreateDocumentAccess( LoginString );
      for( int i = 0; i < templates.Count; i++ )
      {
        TemplateLib tem = new TemplateLib();
        string templateFileName = TemplateLibImport.ReadProperties( templates[i] as XmlElement, tem, "Word Template" );

        if( TemplateLibImport.SameName( docAccess.ReadDocTemplateLibList( 0 ), tem.Description.Value ) ) continue;

        // the template file must exist, else no more templates are created
        string templatePath = TemplateLibImport.TemplateFile( "Word Templates", templateFileName );
        if( templatePath == null ) return;

        tem.Owner.Value = owner;
        docAccess.InsertDocTemplateLib( tem, templateFileName, File.ReadAllBytes( templatePath ) );
      }
    }
  }
}
