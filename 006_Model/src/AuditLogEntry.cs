/*
 * Builds one in-memory audit record from any of three sources: a database row object, a positional
 * string array, or an interop log row. Each constructor copies the ten scalar fields across and
 * then parses the stored before and after snapshots into XML documents, leaving either one null
 * when its text is missing. The three constructors repeat the same null-or-parse logic, so a
 * change to how snapshots are read has to be made in all three.
 */
using System;
using System.Xml;

//日志存储结构
internal class AuditLogEntry {
    /// <summary>
    /// Held as text in every constructor; only the database-row constructor turns a date into text,
    /// and the other two copy whatever string they receive.
    /// </summary>
    public string CreatedAt;                          //创建时间
    public string Creator;                            //创建者
    public string Application;                        //客户应用
    public string OperationId;                        //主键关键字
    public string OperationTag;                       //主键关键字名
    public string OperationType;                      //数据操作类型
    public string DataSource;                         //操作参数信息
    public int EntityType;                            //代理对象类型
    public string KeyId;			                  //关键ID
    public int KeyNumber;			                  //Key_Number

    /// <summary>
    /// Null means no snapshot text was supplied; a non-empty but malformed string makes LoadXml
    /// throw, so the whole constructor fails rather than leaving a half-filled entry.
    /// </summary>
    public XmlDocument OriginalData;	              //旧数据xml
    public XmlDocument NewData;	                      //新数据xml

    /// <summary>
    /// 数据库记录类型转换构造函数
    /// </summary>
    /// <param name="logData"></param>
    public AuditLogEntry(SqlFieldMapper.AuditLogEntry logData) {
        // The date is formatted with a pattern looked up in the string table by numeric key, so
        // the exact shape of the text depends on that table entry.
        CreatedAt = logData.Created.ToString(StringTableLoader.GetString(57671));           //创建时间
        Creator = logData.Creator;                                                           //创建者
        Application = logData.Application;                                                  //客户应用
        OperationId = logData.OperationId;                                                   //主键关键字
        OperationTag = logData.OperationTag;                                                 //主键关键字名
        OperationType = logData.OperationType;                                               //数据操作类型
        DataSource = logData.DataSource;                                                     //操作参数信息
        EntityType = logData.EntityType;                                                     //代理对象类型
        KeyId = logData.KeyId;                                                               //关键ID
        KeyNumber = logData.KeyNumber;                                                       //Key_Number

        string oData = logData.DataOrg;
        // IsNullOrEmpty covers both a null column and an empty string, so either one yields a null
        // OriginalData; passing an empty string to LoadXml would throw instead.
        if (!string.IsNullOrEmpty(oData)) {
            OriginalData = new XmlDocument();
            OriginalData.LoadXml(oData);
        } else {
            OriginalData = null;
        }

        string nData = logData.DataNew;
        if (!string.IsNullOrEmpty(nData)) {
            NewData = new XmlDocument();
            NewData.LoadXml(nData);
        } else {
            NewData = null;
        }

    }
    /// <summary>
    /// string类型转换构造函数
    /// </summary>
    /// <param name="logString"></param>
    public AuditLogEntry(string[] logString) {
        CreatedAt = logString[0];                  //创建时间
        Creator = logString[1];                    //创建者
        Application = logString[2];                //客户应用
        OperationId = logString[3];                //主键关键字
        OperationTag = logString[4];               //主键关键字名
        OperationType = logString[5];              //数据操作类型
        DataSource = logString[6];                 //操作参数信息
        // Convert.ToInt32 returns 0 for a null element and throws FormatException for non-numeric
        // text; for example "3" gives EntityType 3.
        EntityType = Convert.ToInt32(logString[7]);         //代理对象类型
        KeyId = logString[8];			           //关键ID
        KeyNumber = Convert.ToInt32(logString[9]);          //Key_Number

        string oData = logString[10];
        if (!string.IsNullOrEmpty(oData)) {
            OriginalData = new XmlDocument();
            OriginalData.LoadXml(oData);
        } else {
            OriginalData = null;
        }

        string nData = logString[11];
        if (!string.IsNullOrEmpty(nData)) {
            NewData = new XmlDocument();
            NewData.LoadXml(nData);
        } else {
            NewData = null;
        }
    }
    /// <summary>
    /// MaAccess Interop类型构造函数
    /// </summary>
    /// <param name="iLog"></param>
    public AuditLogEntry(BridaTix.IAuditLogTbl iLog) {
        // Create_Date is copied as-is, so unlike the database-row constructor no date formatting
        // is applied here.
        CreatedAt = iLog.Create_Date;          //创建时间
        Creator = iLog.Creator;                //创建者
        Application = iLog.Application;        //客户应用
        OperationId = iLog.Operation_Id;       //主键关键字
        OperationTag = iLog.Operation_Tag;     //主键关键字名
        OperationType = iLog.Operation_Type;   //数据操作类型
        DataSource = iLog.Data_Source;         //操作参数信息
        EntityType = iLog.Entity_Type;         //代理对象类型
        KeyId = iLog.Key_Id;			       //关键ID
        KeyNumber = iLog.Key_Number;           //Key_Number

        string oData = iLog.Data_Org;
        if (!string.IsNullOrEmpty(oData)) {
            OriginalData = new XmlDocument();
            OriginalData.LoadXml(oData);
        } else {
            OriginalData = null;
        }

        string nData = iLog.Data_New;
        if (!string.IsNullOrEmpty(nData)) {
            NewData = new XmlDocument();
            NewData.LoadXml(nData);
        } else {
            NewData = null;
        }

    }
}
