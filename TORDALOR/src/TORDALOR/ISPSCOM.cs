/*
 * Lists the operations a caller uses: card setup and teardown, signing of given data, and a PDF
 * flow that stores a path and type, fetches a digest, signs it and reads back the signed file.
 */
namespace TORDALOR
{
    public interface ISPSCOM
    {
        void InitCard();
        void CloseCard();
        string GetICCode();
        int VerifyPassword(string pass);
        string GetSigned(string signData);
        string GetSignPemData(string signData);
        string GetSignData_Cert(string signData);
        byte[] GetSignCert();
        string GetCertNo();

        /// <summary>
        /// In the implementation these setters fill shared state that GetDigest and the signing
        /// calls read, so they must be called before them.
        /// </summary>
        void SetFilePath(string filePath);
        string GetDigest();
        void SetFileType(string filetypecode, string filetype);
        string GetSignedDigest(string signData);
       
        string GetSignedWithinDigest();

        byte[] GetSignedPdfBytes();
        string GetSignedPdfString();
        string GetSignedBase64();
        string PdfView(string filePath);
        string PdfCheck(string filePath);
        string GetDeclCode();
        string GetDeclName();
        string GetComVersion();
    }
}
