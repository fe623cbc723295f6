/*
 * Declares a single-method contract that returns an encrypted form of the input text.
 */
using System.Runtime.InteropServices;

[Guid("8f929648-fc64-48ea-8469-b279462fcfb9")]
public interface IWebEncryption
{
    string Encrypt(string DataIn);
}
