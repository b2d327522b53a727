/*
 * Event data pairing an enrollment status with an error code; the parameterless constructor leaves
 * both at their enum zero values until set.
 */
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using System;
using System.Runtime.Versioning;


namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments
{
	[SupportedOSPlatform("Windows")]
	public class EnrollmentArgs : EventArgs
	{
		public EnrollmentEnum Status { get; set; }
		public ErrorCodeEnum ErrorCode { get; set; }

		public EnrollmentArgs(){ }

		public EnrollmentArgs(EnrollmentEnum status, ErrorCodeEnum errorCodeEnum)
		{
			Status = status;
			ErrorCode = errorCodeEnum;
		}
	}
}
