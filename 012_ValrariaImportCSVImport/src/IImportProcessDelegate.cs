/*
 * Declares a callback that takes one ImportTask and returns nothing.
 */
using QuaneTec.Client;

namespace Valraria.Import.CSVImport
{
	internal delegate void ImportProcessDelegate(ImportTask data);
}
