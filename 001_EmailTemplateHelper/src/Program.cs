/*
 * Command-line entry point that parses name=value arguments and logs in to the named address book.
 * It then runs one of the two XML template importers on the file given. The parsed arguments, the
 * address book master and the login string are kept in static fields. Login fills them before
 * either importer is built. Any exception is reported once, to a log file if one was given or else
 * to the console.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Valraria.Authentication;
using Valraria.Data;

namespace EmailTemplateHelper
{
  class Program
  {
    const string ParaName_Ab = "ab";
    const string ParaName_User = "user";
    const string ParaName_Pwd = "pwd";
    const string ParaName_Cmd = "cmd";
    const string ParaName_Log = "log";

    static NameValueCollection m_Paras;
    static AddressBookMaster m_AbMaster;

    static string m_LoginString;

    static void Main( string[] args )
    {
      m_Paras = GetParameters( args );
      // A missing cmd or "help" in any case prints usage and exits without logging in;
      // ParseArgument has already lower-cased cmd, so "IMP" also selects the import.
      if( string.IsNullOrEmpty( m_Paras[ParaName_Cmd] ) || string.Compare( m_Paras[ParaName_Cmd], "help", true ) == 0 )
      {
        Console.WriteLine( "Usage:" );
        Console.WriteLine( "*** Import Email Templates ***" );
        Console.WriteLine( "EmailTemplateHelper Ab={AddressBook} user={user name} pwd={password} cmd={imp|impappt} file={xml file path} [overwrite={true|false}]" );
        Console.WriteLine( "EmailTemplateHelper Ab={AddressBook} user={user name} pwd={password} cmd={imp|impappt} file={xml file path} [ver={version}] [sys={true|false}]" );
        return;
      }

      try
      {
        // Whatever Login returns is kept as the login string that both importers receive; an empty
        // result is turned into an exception handled below.
        m_LoginString = Login();
        if( string.IsNullOrEmpty( m_LoginString ) )
        {
          throw new Exception( "Login failed for the AddressBook [" + m_Paras[ParaName_Ab] + "]." );
        }

        // A cmd value other than imp or impappt matches no case, so the program ends without
        // importing.
        switch( m_Paras[ParaName_Cmd] )
        {
          case "imp":
            {
              EmailTemplateImporter importer = new EmailTemplateImporter( m_AbMaster, m_LoginString );
              XmlDocument xmlDoc = new XmlDocument();
              String file = m_Paras["file"];
              xmlDoc.Load( file );
              importer.ImportXML( xmlDoc );
            }
            break;
          case "impappt":
            {
              AppointmentEmailTemplateImporter importer = new AppointmentEmailTemplateImporter( m_AbMaster, m_LoginString );
              XmlDocument xmlDoc = new XmlDocument();
              String file = m_Paras["file"];
              xmlDoc.Load( file );
              importer.ImportXML( xmlDoc );
            }
            break;
        }
      }
      catch( Exception ex )
      {
        string msg = String.Empty;
        // The inner exception's message and stack trace are preferred over the outer one when both
        // exist.
        if( ex.InnerException != null )
        {
          msg = ex.InnerException.Message + Environment.NewLine +
            ex.InnerException.StackTrace;
        }
        else
        {
          msg = ex.Message + Environment.NewLine + ex.StackTrace;
        }
        // log exception messages and return
        if( m_Paras[ParaName_Log] != null )
        {
          // This StreamWriter constructor creates the log file or overwrites an existing one, so
          // each run keeps only its last error.
          StreamWriter writer = new StreamWriter( m_Paras[ParaName_Log] );
          writer.Write( msg );
          writer.Close();
        }
        else
        {
          System.Console.WriteLine( msg );
        }
        return;
      }
    }

    /// <summary>
    /// Names are stored lower-cased, so "Ab=x" is read back as "ab"; when a name repeats, the later
    /// argument wins.
    /// </summary>
    private static NameValueCollection GetParameters( string[] args )
    {
      NameValueCollection paras = new NameValueCollection();
      foreach( String arg in args )
      {
        string name, value;
        ParseArgument( arg, out name, out value );
        if( !String.IsNullOrEmpty( name ) )
        {
          paras[name.ToLower()] = value;
        }
      }

      return paras;
    }


    /// <summary>
    /// The split happens at the first '=' only: "file=a=b.xml" gives name "file" and value
    /// "a=b.xml". A leading '=' or no '=' gives empty name and value, and GetParameters drops the
    /// argument.
    /// </summary>
    private static void ParseArgument( string arg, out string name, out string value )
    {
      arg = arg.Trim();
      int i = arg.IndexOf( '=' );
      if( i > 0 )
      {
        name = arg.Substring( 0, i ).ToLower();
        value = arg.Substring( i + 1 );

        if( value.StartsWith( "\"" ) && value.EndsWith( "\"" ) )
        {
          // Trim strips every leading and trailing quote, so a lone quote character becomes an
          // empty value.
          value = value.Trim( '\"' );
        }
        if( string.Compare( name, ParaName_User, true ) == 0 )
        {
          value = value.ToUpper();
        }
        else if( string.Compare( name, ParaName_Cmd, true ) == 0 )
        {
          value = value.ToLower();
        }
      }
      else
      {
        name = value = String.Empty;
      }
    }

    /// <summary>
    /// The address book comes from the ab argument, and its DB_SERVER and USE_NT_AUTHENTICATION
    /// settings are read before logging in. The text left in the error variable is returned.
    /// </summary>
    private static string Login()
    {
      string error = null;

      GlobalAccess globalAccess = new GlobalAccess();

      string server = globalAccess.GetMaConfigString( "", m_Paras[ParaName_Ab], "DB_SERVER" );
      string noNTAuth = globalAccess.GetMaConfigString( "", m_Paras[ParaName_Ab], "USE_NT_AUTHENTICATION" );

      LoginManagerCOM loginManagerCOM = new LoginManagerCOM();
      UInt64 userKey = 0;
      UInt64 sessionKey = 0;

      // Name and password login is used only when USE_NT_AUTHENTICATION is not "yes" in any case
      // and a user was given; otherwise LoginAuth is called.
      if( string.Compare( noNTAuth, "yes", true ) != 0 && !string.IsNullOrEmpty( m_Paras[ParaName_User] ) )
      {
        loginManagerCOM.Login( m_Paras[ParaName_Ab], m_Paras[ParaName_User], m_Paras[ParaName_Pwd],
          ref userKey, ref sessionKey, ref error );
      }
      else
      {
        loginManagerCOM.LoginAuth( m_Paras[ParaName_Ab], ref userKey, ref sessionKey, ref error );
      }

      // The address book master is created after the login call whatever it reported, using a key
      // built from the address book name and its database server.
      m_AbMaster = new AddressBookMaster( AddressBook.GenerateAddressBookKey( m_Paras[ParaName_Ab], server ) );
      return error;
    }
  }
}
