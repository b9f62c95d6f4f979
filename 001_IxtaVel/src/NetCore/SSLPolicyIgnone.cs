/*
 * Certificate check for ICertificatePolicy that logs every result, accepts only a
 * certificateProblem of 0 and rejects all other values; three listed codes get an extra log line
 * but the same false result.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace NetCore
{
    public class SSLPolicyIgnone : ICertificatePolicy
    {
        public SSLPolicyIgnone() { }
        public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem) 
        {
			DebugUtil.Log("certificateProblem:" + certificateProblem);			
			if (certificateProblem == 0)  
			{
				return true; 
			}
			if(certificateProblem == -2146762487 || certificateProblem == -2146762495 ||certificateProblem == -2146762481)
			{
				DebugUtil.Log ("ssl error:" + certificateProblem);
				return false;
			}
			return false;
		}
    }
}
