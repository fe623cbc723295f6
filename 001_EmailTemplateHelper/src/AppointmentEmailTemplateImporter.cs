/*
 * Imports appointment email templates from an XML document into the address book's template
 * library. Each AppointmentEmailTemplate element's Property children fill a TemplateLib. Its name
 * is checked against the existing library, and its body is read from a file under the configured
 * server folder. The body is then inserted as a UTF-8 stream. A duplicate name skips only that
 * element, but a missing folder or file ends the whole import and keeps the templates already
 * inserted.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Valraria.Data;

namespace EmailTemplateHelper
{
  public class AppointmentEmailTemplateImporter
  {
    public AddressBookMaster AbMaster { get; private set; }
    public String LoginString { get; private set; }

    public AppointmentEmailTemplateImporter( AddressBookMaster abMaster, String loginString )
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
      XmlNodeList appts = xmlDoc.GetElementsByTagName( "AppointmentEmailTemplate" );

      GlobalAccess globalAccess = new GlobalAccess();
      UserAccess userAccess = AbMaster.CreateUserAccess( LoginString );
      userAccess.PopulateFieldLabels = false;
      // The MASTER user is looked up once for all elements, with field labels off only for this
      // read; if no such user exists, every template gets an empty owner.
      UserList userList = userAccess.ReadListLight( "EQ(UserId,MASTER)" );
      userAccess.PopulateFieldLabels = true;
      User user = null;
      if( userList.Count > 0 )
      {
        user = userList[0];
      }

      DocumentAccess docAccess = AbMaster.CreateDocumentAccess( LoginString );
      for( int i = 0; i < appts.Count; i++ )
      {
        XmlElement appt = appts[i] as XmlElement;

        XmlNodeList propList = appt.GetElementsByTagName( "Property" );

        TemplateLib tem = new TemplateLib();
        string templateFileName = "";
        for( int j = 0; j < propList.Count; j++ )
        {
          XmlElement item = propList[j] as XmlElement;

          String propName = item.GetAttribute( "name" );
          // A Property with no name attribute throws and aborts the import part way, so elements
          // processed earlier stay inserted.
          if( string.IsNullOrWhiteSpace( propName ) ) throw new Exception( "Appointment Email Template XML format error: name is not provided" );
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
                  // The extension test ignores case: "Visit.HTM" gives HTML, while "visit.txt" or
                  // a name with no extension gives TEXT.
                  if( propVal.ToLowerInvariant().EndsWith( ".html" ) || propVal.ToLowerInvariant().EndsWith( ".htm" ) )
                  {
                    tem.Category.Value = "HTML";
                  }
                  else
                  {
                    tem.Category.Value = "TEXT";
                  }
                  templateFileName = propVal;
                }
                break;
            }
        }

        // Both sides are upper-cased and trimmed, so " Reminder" matches "REMINDER " and the
        // element is skipped; the library list is read again for each element.
        string searchDesc = tem.Description.Value.ToUpperInvariant().Trim();
        TemplateLibList list = docAccess.ReadEmailNotificationTemplateLibList( 0 );
        bool isSameName = false;
        foreach( TemplateLib tmp in list )
        {
          if( tmp.Description.Value.ToUpperInvariant().Trim() == searchDesc )
            isSameName = true;
        }
        if( isSameName ) continue;

        // check the template file. If the file does not exist, then stop creating templates.
        String templatePath = "";
        String templateSvrPath = globalAccess.GetMaConfigString( "", "Global Settings", "Server Path UNC" );
        if( !System.IO.Directory.Exists( templateSvrPath ) )
        {
          return;
        }

        // A backslash is added only when the setting lacks one, so \\srv\share and \\srv\share\
        // both give \\srv\share\Appointment Email Templates.
        if( templateSvrPath.Substring( ( templateSvrPath.Length - 1 ), 1 ) == @"\" )
        {
          templatePath = templateSvrPath + "Appointment Email Templates";
        }
        else
        {
          templatePath = templateSvrPath + @"\" + "Appointment Email Templates";
        }
        if( !System.IO.Directory.Exists( templatePath ) )
        {
          return;
        }

        // Without a Template_File property the name stays empty and the path is just the folder
        // plus a backslash, which File.Exists reports as false, so the import stops.
        if( !System.IO.File.Exists( templatePath + @"\" + templateFileName ) )
        {
          return;
        }

        // if there is no same name, then create templates from xml data
        String templateBody = System.IO.File.ReadAllText( templatePath + @"\" + templateFileName );

        tem.Owner.Value = (user != null) ? user.Key : "";

        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        // The body is written as UTF-8 without a byte order mark; Flush moves the writer's
        // buffered text into the memory stream before the stream is passed to the insert.
        System.IO.StreamWriter writer = new System.IO.StreamWriter( stream, new UTF8Encoding( false ) );
        writer.Write( templateBody );
        writer.Flush();
        docAccess.InsertEmailNotificationTemplateLib( tem, stream );
      }
    }
  }
}
