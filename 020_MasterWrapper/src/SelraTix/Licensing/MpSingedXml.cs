using System;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace SelraTix.Security.Cryptography.Xml
{
    /// <summary>
    /// A licence key is the base64 text of an XML document that carries an enveloped XML-DSig
    /// signature over the whole document (Reference URI ""). Verify checks that signature with the
    /// certificate's public key and then reads the document as T with the DataContractSerializer.
    /// Any failure gives null.
    /// </summary>
    public static class MpSingedXml
    {
        public static T? Verify<T>(string key, byte[] certificate) where T : class
        {
            try
            {
                var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                document.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(key)));

                var root = document.DocumentElement!;
                var signatures = root.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (signatures.Count != 1 || signatures[0]!.ParentNode != root)
                    return null;

                var signatureElement = (XmlElement)signatures[0]!;
                var signedXml = new SignedXml(document);
                signedXml.LoadXml(signatureElement);

                // Only a signature over the whole document vouches for what is deserialized below.
                if (signedXml.SignedInfo!.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]!).Uri != string.Empty)
                    return null;

                using var cert = X509CertificateLoader.LoadCertificate(certificate);
                if (!signedXml.CheckSignature(cert, true))
                    return null;

                root.RemoveChild(signatureElement);
                using var reader = new XmlNodeReader(root);
                return new DataContractSerializer(typeof(T)).ReadObject(reader) as T;
            }
            catch
            {
                return null;
            }
        }
    }
}
