using System.ServiceModel;
using System.Configuration.Install;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Xml.Serialization;
using System.ServiceProcess;
using System.Security.Cryptography;


namespace FenvaRo
{
    /// <summary>
    /// The contract namespace is part of the wire identity, so the tray client must use the same
    /// "WCF_Server1" string.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace = "WCF_Server1")]
    interface IRegister
    {

        /// <summary>
        /// Operation names default to the method names, so renaming a method changes the contract
        /// the client calls.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        int Remake_RD_TrayConnection(int a, int b);

        [System.ServiceModel.OperationContractAttribute()]
        string RD_Info();

        [System.ServiceModel.OperationContractAttribute()]
        string Invoke_Register(string a, string b);
        
    }

    /// <summary>
    /// The tray client has to match this namespace, "WCF_Server", separately from IRegister's.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace = "WCF_Server")]
    interface ITestContract
    {

        [System.ServiceModel.OperationContractAttribute()]
        int Add(int a, int b);

        [System.ServiceModel.OperationContractAttribute()]
        string capture_face(int a, int b);
        [System.ServiceModel.OperationContractAttribute()]
        string glob_update(string key, string value);

        [System.ServiceModel.OperationContractAttribute()]
        string UI_update(string key);

        [System.ServiceModel.OperationContractAttribute()]
        int Subtract(int a, int b);
    }
}
