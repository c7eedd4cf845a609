/*
 * Calls the tray contracts through channels the fixture opens and checks their answers against the
 * service's own globals and stored node. One test toggles FENVARO_SCANNER to see
 * Remake_RD_TrayConnection return 1 or 0, and sets the cors option to check the RDSERVICE header.
 * Another walks phone verification, OTP check and registration, then reloads the node from the
 * database. Every changed setting is put back before the test ends.
 */
using System;
using FenvaRo;
using RDService;
using Xunit;

namespace RDService.Tests
{
    [Collection("service")]
    public class TrayTests
    {
        private readonly ServiceFixture service;

        public TrayTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void TrayContractsAnswer()
        {
            ITestContract test = ServiceFixture.Channel<ITestContract>("ITestContract");
            IRegister tray = ServiceFixture.Channel<IRegister>("IRegister");
            Assert.Equal(5, test.Add(2, 3));
            Assert.Equal(-1, test.Subtract(2, 3));
            Assert.Equal(RDService_mainclass.RD_Info(), tray.RD_Info());
            Assert.Equal(1, tray.Remake_RD_TrayConnection(0, 0));
            Environment.SetEnvironmentVariable("FENVARO_SCANNER", null);
            // An unset scanner folder makes reconnection answer 0 instead of 1; the samples folder
            // is restored for the other tests.
            Assert.Equal(0, tray.Remake_RD_TrayConnection(0, 0));
            Environment.SetEnvironmentVariable("FENVARO_SCANNER", ServiceFixture.Samples);

            // glob_update returns the value it stored, and the RDSERVICE reply then echoes it in
            // its allow-origin header.
            Assert.Equal("https://tray.example", test.glob_update("CustOpts_cors", "https://tray.example"));
            Assert.Contains("ACCESS-CONTROL-ALLOW-ORIGIN:https://tray.example\n", ServiceFixture.Send("RDSERVICE"));
            // Reset to "null" so later requests are not left with the test origin.
            Assert.Equal("null", test.glob_update("CustOpts_cors", "null"));
        }

        [Fact]
        public void InitRefusalIsRecorded()
        {
            // The init call's result code of 1 stays in globcls, and UI_update reports it as the
            // string "1".
            Assert.Equal(1, globcls.InitAPIResponse.result_code);
            Assert.Equal("1", ServiceFixture.Channel<ITestContract>("ITestContract").UI_update("result_code_init"));
        }

        [Fact]
        public void RegistrationAfterPhoneAndOtpIsStoredAndLoadedAgain()
        {
            IRegister tray = ServiceFixture.Channel<IRegister>("IRegister");
            tray.Invoke_Register("phone_verification", "9876543210");
            // The service prints the OTP it issues, and the fixture reads it back.
            string otp = service.PrintedOtp();
            // Any six digits other than the real OTP must be refused: "111111" is used when the
            // printed OTP is "000000".
            Assert.Contains("wrong OTP", tray.Invoke_Register("otp_validation", otp == "000000" ? "111111" : "000000"));
            Assert.Contains("\"result_code\":0", tray.Invoke_Register("otp_validation", otp));
            Assert.Contains("\"result_code\":0", tray.Invoke_Register("register", "S"));

            // Reloading from the database shows that phone, result code, certificates and key were
            // stored, not only held in memory.
            serialnumber_node stored = globcls.db_obj.LoadNode();
            Assert.Equal("9876543210", stored.otp_phone_no);
            Assert.Equal("0", stored.result_code_reg_S);
            Assert.NotEmpty(stored.ModelCertificateS);
            Assert.NotEmpty(stored.uidai_cert_S);
            Assert.NotEmpty(stored.KP_private_S);
            // The stored DeviceCode must match both the tray's "dc" value and the dc attribute in
            // DEVICEINFO.
            Assert.Equal(stored.DeviceCode, ServiceFixture.Channel<ITestContract>("ITestContract").UI_update("dc"));
            Assert.Contains("dc=\"" + stored.DeviceCode + "\"", ServiceFixture.Send("DEVICEINFO"));
        }
    }
}
