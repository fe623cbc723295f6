/*
 * Checks the activation client's error reporting against a local HTTP service that refuses each
 * activation, and against an endpoint with nothing listening. It also checks the client's
 * encryption round trip and the determinism of its hashing.
 */
using ActivationService;
using Xunit;

namespace Valraria.SharedUtilities.Tests
{
    /// <summary>The activation client against the service stand-in, which refuses every activation.</summary>
    public class ActivationTests
    {
        // The client's endpoint (App.config) points here.
        private const string Service = "http://127.0.0.1:18417/ActivationService/";

        [Fact]
        public void RefusedActivationGivesNoTokenAndTheErrorCode()
        {
            ActivationInterface activation = new ActivationInterface();
            // The service listens only inside this using block, so Activate must be called within
            // it.
            using (new ActivationServiceStandIn(Service))
            {
                activation.Activate("C-100", "Company", "Jane", "Doe", "jane@example.test", "PRO", "PSN-1", new[] { " PLN-1 " });
            }
            // A refusal is not reported as an error: the last error stays empty, and the refusal
            // code is stored for each product prefix.
            Assert.Equal("", activation.GetLastError());
            Assert.Equal(ActivationServiceStandIn.RefusedErrorCode, activation.GetActivationFailureCode("PSN"));
            Assert.Equal(ActivationServiceStandIn.RefusedErrorCode, activation.GetActivationFailureCode("PLN"));
            Assert.Equal("", activation.GetActivationToken("PSN"));
            // Each getter overwrites the last error. PSN has a response but no token, while MNT
            // was never sent and has no response.
            Assert.EndsWith("Token did not exist!", activation.GetLastError());
            Assert.Equal("", activation.GetActivationToken("MNT"));
            Assert.EndsWith("Response did not exist!", activation.GetLastError());

            string secret = activation.Encrypt("token text");
            Assert.NotEqual("token text", secret);
            Assert.Equal("token text", activation.Decrypt(secret));
            // ComputeHash gives the same result for the same input and a different one for input
            // that differs by one character.
            Assert.Equal(activation.ComputeHash("abc"), activation.ComputeHash("abc"));
            Assert.NotEqual(activation.ComputeHash("abc"), activation.ComputeHash("abd"));
        }

        [Fact]
        public void UnreachableServiceIsReportedNotThrown()
        {
            ActivationInterface activation = new ActivationInterface();
            activation.AddPSN("PSN-1");
            // With no service running, Activate reports instead of throwing: the last error ends
            // in "No Return XML", and the failure code stays 0.
            activation.Activate();
            Assert.NotEqual("", activation.GetLastError());
            Assert.Equal("", activation.GetActivationToken("PSN"));
            Assert.Equal(0, activation.GetActivationFailureCode("PSN"));
            Assert.EndsWith("No Return XML", activation.GetLastError());
        }
    }
}
