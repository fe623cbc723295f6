using System;
using System.IO;
using System.Xml;

namespace Valraria.Data.Import
{
  /// <summary>
  /// What the template-library importers share, as 001's e-mail template importers do it: a template element holds
  /// &lt;Property name="Template_Name|Template_Desc|Template_File" Value="..."/&gt;; a template whose name is
  /// already in the library is skipped; its file is read from a folder under the configured "Server Path UNC";
  /// the templates are owned by the user MASTER.
  /// </summary>
  internal static class TemplateLibImport
  {
    /// <summary>Fills the template's name, description and type (the file's extension) from the element's
    /// properties, and gives back the template file's name.</summary>
    internal static string ReadProperties( XmlElement element, TemplateLib tem, string kind )
    {
      string templateFileName = "";
      XmlNodeList propList = element.GetElementsByTagName( "Property" );
      for( int j = 0; j < propList.Count; j++ )
      {
        XmlElement item = propList[j] as XmlElement;

        String propName = item.GetAttribute( "name" );
        if( string.IsNullOrWhiteSpace( propName ) ) throw new Exception( kind + " XML format error: name is not provided" );
        String propVal = item.GetAttribute( "Value" );

        switch( propName )
        {
          case "Template_Name":
            tem.Description.Value = propVal;
            break;
          case "Template_Desc":
            tem.LongDescription.Value = propVal;
            break;
          case "Template_File":
            if( propVal.Length > 0 )
            {
              tem.TemplateType.Value = Path.GetExtension( propVal ).ToLowerInvariant();
              templateFileName = propVal;
            }
            break;
        }
      }
      return templateFileName;
    }

    /// <summary>The key of the user MASTER, who owns the imported templates; "" when there is none.</summary>
    internal static string MasterKey( AddressBookMaster abMaster, string loginString )
    {
      UserAccess userAccess = abMaster.CreateUserAccess( loginString );
      userAccess.PopulateFieldLabels = false;
      UserList userList = userAccess.ReadListLight( "EQ(UserId,MASTER)" );
      userAccess.PopulateFieldLabels = true;
      return ( userList.Count > 0 ) ? userList[0].Key : "";
    }

    internal static bool SameName( TemplateLibList list, string name )
    {
      foreach( TemplateLib tmp in list )
      {
        if( string.Compare( tmp.Description.Value.Trim(), name.Trim(), true ) == 0 )
          return true;
      }
      return false;
    }

    /// <summary>The template file in the given folder under "Server Path UNC"; null when it, or the folder, is missing.</summary>
    internal static string TemplateFile( string folder, string templateFileName )
    {
      String templateSvrPath = new GlobalAccess().GetMaConfigString( "", "Global Settings", "Server Path UNC" );
      if( templateFileName.Length == 0 || !Directory.Exists( templateSvrPath ) )
        return null;
      String templatePath = Path.Combine( templateSvrPath, folder, templateFileName );
      return File.Exists( templatePath ) ? templatePath : null;
    }
  }
}
