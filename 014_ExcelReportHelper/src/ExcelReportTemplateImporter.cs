using System;
using System.IO;
using System.Xml;

namespace Valraria.Data.Import
{
  /// <summary>
  /// Imports Excel report templates into the template library from
  /// &lt;ExcelReportTemplate&gt;&lt;Property name="Template_Name|Template_Desc|Template_File" Value="..."/&gt;...;
  /// the workbook is read from "Excel Report Templates" under "Server Path UNC" (see <see cref="TemplateLibImport"/>).
  /// </summary>
  public class ExcelReportTemplateImporter
  {
    public AddressBookMaster AbMaster { get; private set; }
    public String LoginString { get; private set; }

    public ExcelReportTemplateImporter( AddressBookMaster abMaster, String loginString )
    {
      AbMaster = abMaster;
      LoginString = loginString;
    }

    public void ImportXML( XmlDocument xmlDoc )
    {
      XmlNodeList templates = xmlDoc.GetElementsByTagName( "ExcelReportTemplate" );
      string owner = TemplateLibImport.MasterKey( AbMaster, LoginString );
      DocumentAccess docAccess = AbMaster.CreateDocumentAccess( LoginString );
      for( int i = 0; i < templates.Count; i++ )
      {
        TemplateLibExcel tem = new TemplateLibExcel();
        string templateFileName = TemplateLibImport.ReadProperties( templates[i] as XmlElement, tem, "Excel Report Template" );

        // "0": the library's (extension based) reports, which these are
        if( TemplateLibImport.SameName( docAccess.ReadExcelTemplateLibList( "0", 0 ), tem.Description.Value ) ) continue;

        // the template file must exist, else no more templates are created
        string templatePath = TemplateLibImport.TemplateFile( "Excel Report Templates", templateFileName );
        if( templatePath == null ) return;

        tem.Owner.Value = owner;
        docAccess.InsertExcelTemplateLib( tem, templateFileName, File.ReadAllBytes( templatePath ) );
      }
    }
  }
}
