/*
 * Declares sending one email or one SMS, each with its own response type.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Common.Models;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface ISmsEmailService
	{
		Task<EmailResponse> SendEmail(SendEmailRequest sendEmailRequest);
		Task<SmsResponse> SendSms(SendSmsRequest sendSmsRequest);
	}
}
