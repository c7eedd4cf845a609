using System;

#region + UIDAI XML Data Classes +
#region "+ Enumerations +"
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public enum TknType
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("001")]
    Item001,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public enum DataType
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("X")]
    Xml,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("P")]
    Pid,
}
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/common/types/1.0")]
public enum LocationType_
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("G")]
    GpsCoordinates,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("P")]
    Pincode,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public enum BiometricPosition
{

    /// <remarks/>
    LEFT_IRIS,

    /// <remarks/>
    RIGHT_IRIS,

    /// <remarks/>
    LEFT_INDEX,

    /// <remarks/>
    LEFT_LITTLE,

    /// <remarks/>
    LEFT_MIDDLE,

    /// <remarks/>
    LEFT_RING,

    /// <remarks/>
    LEFT_THUMB,

    /// <remarks/>
    RIGHT_INDEX,

    /// <remarks/>
    RIGHT_LITTLE,

    /// <remarks/>
    RIGHT_MIDDLE,

    /// <remarks/>
    RIGHT_RING,

    /// <remarks/>
    RIGHT_THUMB,

    /// <remarks/>
    UNKNOWN,

    /// <remarks/>
    FACE,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request/1.0")]
public enum UsesFlag
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("y")]
    Yes,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("n")]
    No,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public enum PiDobt
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("A")]
    Approximate,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("V")]
    Verified,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("D")]
    Declared,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public enum gender
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("M")]
    Male,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("F")]
    Female,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("T")]
    Transgender,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/1.0")]
public enum bioMetricType
{

    /// <remarks/>
    FMR,

    /// <remarks/>
    FIR,

    /// <remarks/>
    IIR,

    /// <remarks/>
    FID,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.uidai.gov.in/authentication/uid-auth-request-data/2.0")]
public enum matchingStrategy
{

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("E")]
    Exact,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("P")]
    Partial,

    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("F")]
    Fuzzy,
}
#endregion

#endregion
