using Valraria.Model.Access;

using System;

using System.Collections.Generic;



/// <summary>
/// Record reader that also exposes IAccess and must be disposed; each method returns whether the
/// key produced data.
/// </summary>
internal interface IRecordSource : IAccess, IDisposable

{

    bool Read(string key, out List<string> fa, out List<string> ra);

    bool ReadSegments(string key, out List<string> segments);

    bool ReadLabels(string key, out List<string> labels);

}
