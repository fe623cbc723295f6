/*
 * WCF service contract with two operations, one importing an uploaded file and one running a
 * global edit. Both take JSON package and authentication text and return a string.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Valraria.Import.CSVImport
{
	[ServiceContract]
	public interface IWCFService
	{
		[OperationContract]
		string DoImport(string importName, string JSONImportPackage, string JSONAuthentication, byte[] spreadheetfile, string fileExtension, string encodingName, string delimiter, bool columnHeaders);
		[OperationContract]
		string DoGlobalEdit(string JSONImportPackage, List<string> globalEditKeyList, string JSONAuthentication);
	}
}
