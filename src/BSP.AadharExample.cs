using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true, Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/2.0")]
[XmlRoot(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/2.0", IsNullable = false)]
public class Pid
{
    public Pid()
    {
        Version = "2.0";
    }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public Demo Demo { get; set; }

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public Bios Bios { get; set; }

    [XmlElement("Pv", Form = XmlSchemaForm.Unqualified)]
    public PinOtp Verification { get; set; }

    [XmlAttribute("ts")]
    public DateTime Timestamp { get; set; }

    [XmlAttribute("ver")]
    public string Version { get; set; }

    [XmlAttribute("wadh")]
    public string AuthDataHash { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class Demo
{
    public Demo()
    {
        Language = "23";
    }

    [XmlElement("Pi", Form = XmlSchemaForm.Unqualified)]
    public PersonalInfo Identity { get; set; }

    [XmlElement("Pa", Form = XmlSchemaForm.Unqualified)]
    public Address AddressInfo { get; set; }

    [XmlElement("Pfa", Form = XmlSchemaForm.Unqualified)]
    public FuzzyAttributes FuzzyInfo { get; set; }

    [XmlAttribute("lang")]
    [DefaultValue("23")]
    public string Language { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Pi", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class PersonalInfo
{
    public PersonalInfo()
    {
        MatchStrategy = "P";
    }

    [XmlAttribute("ms")]
    public string MatchStrategy { get; set; }

    [XmlAttribute("mv")]
    public string MatchValue { get; set; }

    [XmlAttribute]
    public string name { get; set; }

    [XmlAttribute("lmv")]
    public string LocalMatchValue { get; set; }

    [XmlAttribute]
    public string lname { get; set; }

    [XmlAttribute]
    public string gender { get; set; }

    [XmlAttribute]
    public string dob { get; set; }

    [XmlAttribute("dobt")]
    public string DobType { get; set; }

    [XmlAttribute]
    public string age { get; set; }

    [XmlAttribute]
    public string phone { get; set; }

    [XmlAttribute]
    public string email { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Pv", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class PinOtp
{
    [XmlAttribute("otp")]
    public string Otp { get; set; }

    [XmlAttribute]
    public string pin { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class Bios
{
    [XmlElement("Bio", Form = XmlSchemaForm.Unqualified)]
    public BiometricEntry[] Records { get; set; }

    [XmlAttribute("dih")]
    public string DeviceIdentityHash { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Bio", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class BiometricEntry
{
    [XmlAttribute("type")]
    public bioMetricType Type { get; set; }

    [XmlAttribute("posh")]
    public BiometricPosition Position { get; set; }

    [XmlText(DataType = "base64Binary")]
    public byte[] Value { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Pfa", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class FuzzyAttributes
{
    public FuzzyAttributes()
    {
        MatchStrategy = "E";
        MatchValue = "20";
    }

    [XmlAttribute("mv")]
    public string MatchValue { get; set; }

    [XmlAttribute("ms")]
    public string MatchStrategy { get; set; }

    [XmlAttribute("av")]
    public string AlphaValue { get; set; }

    [XmlAttribute("lmv")]
    public string LocalMatchValue { get; set; }

    [XmlAttribute("lav")]
    public string LocalAlphaValue { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Pa", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public class Address
{
    public Address()
    {
        MatchStrategy = "E";
    }

    [XmlAttribute("ms")]
    public string MatchStrategy { get; set; }

    [XmlAttribute("co")]
    public string CareOf { get; set; }

    [XmlAttribute]
    public string house { get; set; }

    [XmlAttribute]
    public string street { get; set; }

    [XmlAttribute("lm")]
    public string Landmark { get; set; }

    [XmlAttribute("loc")]
    public string Locality { get; set; }

    [XmlAttribute("vtc")]
    public string VillageTownCity { get; set; }

    [XmlAttribute("po")]
    public string PostOffice { get; set; }

    [XmlAttribute]
    public string subdist { get; set; }

    [XmlAttribute("dist")]
    public string District { get; set; }

    [XmlAttribute]
    public string state { get; set; }

    [XmlAttribute("pc")]
    public string PostalCode { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/2.0")]
[XmlRoot(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/2.0", IsNullable = false)]
public class PidData
{
    [XmlElement("Tkn")]
    public Token TokenData { get; set; }

    public Resp Resp { get; set; }

    public DeviceInfo DeviceInfo { get; set; }

    public Skey_ Skey { get; set; }

    [XmlElement(DataType = "base64Binary")]
    public byte[] Hmac { get; set; }

    public AuthData Data { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(TypeName = "Tkn", Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public class Token
{
    [XmlAttribute("type")]
    public TknType TokenKind { get; set; }

    [XmlIgnore]
    public bool TokenKindSpecified { get; set; }

    [XmlAttribute]
    public string value { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public class Skey_
{
    [XmlAttribute("ci")]
    public string CertificateIdentifier { get; set; }

    [XmlText(DataType = "base64Binary")]
    public byte[] Value { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/common/types/1.0")]
public class DeviceInfo
{
    [XmlAttribute("rdsId")]
    public string DeviceServiceId { get; set; }

    [XmlAttribute("rdsVer")]
    public string DeviceServiceVersion { get; set; }

    [XmlAttribute("dpId")]
    public string DeviceProviderId { get; set; }

    [XmlAttribute("dc")]
    public string DeviceCode { get; set; }

    [XmlAttribute("mi")]
    public string ModelId { get; set; }

    [XmlAttribute("mc")]
    public string ModelCertificate { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public class Resp
{
    [XmlAttribute]
    public string errCode { get; set; }

    [XmlAttribute]
    public string errInfo { get; set; }

    [XmlAttribute]
    public string fCount { get; set; }

    [XmlAttribute]
    public string fType { get; set; }

    [XmlAttribute]
    public string iCount { get; set; }

    [XmlAttribute]
    public string iType { get; set; }

    [XmlAttribute]
    public string nmPoints { get; set; }

    [XmlAttribute]
    public string qScore { get; set; }
}

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true, Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public class AuthData
{
    public AuthData()
    {
        AuthDataKind = DataType.Xml;
    }

    [XmlAttribute("type")]
    public DataType AuthDataKind { get; set; }

    [XmlText(DataType = "base64Binary")]
    public byte[] Value { get; set; }
}
