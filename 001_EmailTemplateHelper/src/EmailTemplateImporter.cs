/*
 * Imports general email templates from an XML document as TemplateDocument records. Each
 * EmailTemplate element's Property children give the name, long description and file name, and the
 * file extension sets an HTML or text type. The name is checked against existing templates of that
 * type only. The body is read from the "Email Templates" folder under the configured server path
 * and stored in the record's text. A duplicate skips one element, but a missing folder or file
 * ends the whole import.
 */
using System;
using System.Linq;
using System.Xml;
using Valraria.Data;

namespace EmailTemplateHelper
{
  public class EmailTemplateImporter
  {
    public AddressBookMaster AbMaster { get; private set; }
    public String LoginString { get; private set; }

    public EmailTemplateImporter( AddressBookMaster abMaster, String loginString )
    {
      AbMaster = abMaster;
      LoginString = loginString;
    }
    public void ImportXML( XmlDocument xmlDoc )
    {
      ImportXML( xmlDoc, false );
    }
    public void ImportXML( XmlDocument xmlDoc, Boolean isSysEmailTemplate )
    {
      XmlNodeList emails = xmlDoc.GetElementsByTagName( "EmailTemplate" );

      GlobalAccess globalAccess = new GlobalAccess();
      UserAccess userAccess = AbMaster.CreateUserAccess( LoginString );
      userAccess.PopulateFieldLabels = false;
      // The owner is the MASTER user's key; when the lookup finds nobody, templates get an empty
      // owner.
      UserList userList = userAccess.ReadListLight( "EQ(UserId,MASTER)" );
      userAccess.PopulateFieldLabels = true;
      User user = null;
      if( userList.Count > 0 )
      {
        user = userList[0];
      }

      bool found = false;
      DocumentAccess docAccess = AbMaster.CreateDocumentAccess( LoginString );
      for( int i = 0; i < emails.Count; i++ )
      {
        XmlElement email = emails[i] as XmlElement;

        XmlNodeList propList = email.GetElementsByTagName( "Property" );
        TemplateDocument tem = new TemplateDocument();
        string templateFileName = "";
        found = false;
        for( int j = 0; j < propList.Count; j++ )
        {
          XmlElement item = propList[j] as XmlElement;

          String propName = item.GetAttribute( "name" );
          // A nameless Property throws and stops the import, leaving earlier elements inserted.
          if( string.IsNullOrWhiteSpace( propName ) ) throw new Exception( "Email Template XML format error: name is not provided" );
          String propVal = item.GetAttribute( "Value" );

          if( propVal != null )
            switch( propName )
            {
              case "Template_Name":
                tem.Description.Value = propVal;
                break;
              case "Template_Desc":
                tem.LongDescription.Value = propVal;
                break;
              case "Template_File":
                if( propVal != null && propVal.Length > 0 )
                {
                  // "Notes.HTM" sets ".html"; any other file name, including one without an
                  // extension, sets ".txt".
                  if( propVal.ToLower().EndsWith( ".html" ) || propVal.ToLower().EndsWith( ".htm" ) )
                  {
                    tem.TemplateType.Value = ".html";
                  }
                  else
                  {
                    tem.TemplateType.Value = ".txt";
                  }
                  templateFileName = propVal;
                }
                break;
            }
        }

        // check if there are existing same name templates, if so, skip this one
        TemplateDocumentList list = docAccess.ReadTemplateDocumentList( ( ( tem.TemplateType.Value == ".html" ) ? "HTML" : "TEXT" ), 0 );
        // Only templates of the same type are compared, so an HTML template may share its name
        // with a text template.
        found = SameTemplateName( list, tem.Description.Value );
        if( found ) continue;

        // check the template file. If the file does not exist, then stop creating templates.
        String templatePath = "";
        String templateSvrPath = globalAccess.GetMaConfigString( "", "Global Settings", "Server Path UNC" );
        if( !System.IO.Directory.Exists( templateSvrPath ) )
        {
          return;
        }

        // The backslash is added only when missing, so \\srv\share and \\srv\share\ both give
        // \\srv\share\Email Templates.
        if( templateSvrPath.Substring( ( templateSvrPath.Length - 1 ), 1 ) == @"\" )
        {
          templatePath = templateSvrPath + "Email Templates";
        }
        else
        {
          templatePath = templateSvrPath + @"\" + "Email Templates";
        }
        if( !System.IO.Directory.Exists( templatePath ) )
        {
          return;
        }

        // An empty file name makes this path the folder plus a backslash, which File.Exists
        // reports as false, so the import stops.
        if( !System.IO.File.Exists( templatePath + @"\" + templateFileName ) )
        {
          return;
        }

        // if there is no same name, then create templates from xml data
        String templateBody = System.IO.File.ReadAllText( templatePath + @"\" + templateFileName );
        tem.TemplateText.Value = templateBody;
        tem.Owner.Value = (user != null) ? user.Key : "";
        Email existEmail = new Email();
        docAccess.InsertTemplateDocument( tem, existEmail, true );
      }
    }

    /// <summary>
    /// The match ignores case, but only the new name is trimmed: "Welcome " matches a stored
    /// "welcome", while a stored "welcome " does not match "welcome".
    /// </summary>
    public Boolean SameTemplateName( TemplateDocumentList list, String name )
    {
      foreach( TemplateDocument tmp in list )
      {
        if( string.Compare( tmp.Description.Value, name.Trim(), true ) == 0 )
          return true;
      }
      return false;
    }
  }
}
