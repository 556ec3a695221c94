/*
 * Sends IEEE 488.2 common commands through a MyVISA session opened in the constructor, each
 * command ending in a newline. Query methods read the reply text: the boolean ones compare it
 * against one exact string, and the integer ones drop the last character and parse the rest.
 */
using System;

namespace MyNI
{
	public class SCPIBasicCommand
	{
		private MyVISA session;

		public SCPIBasicCommand(string resourceStr)
		{
			this.session = new MyVISA(resourceStr);
		}

		public virtual string GetEquipmentIDInfo()
		{
			return this.session.Query("*IDN?\n");
		}

		public virtual int GetResourceManufacturerID()
		{
			return this.session.ResourceManufacturerID;
		}

		public virtual string ResourceManufacturerName()
		{
			return this.session.ResourceManufacturerName;
		}

		public virtual void Reset()
		{
			this.session.Write("*RST\n");
		}

		public virtual bool IsCompleted()
		{
			bool isCompleted = false;
			string flag = this.session.Query("*OPC?\n");
			// Only the exact reply "1\n" counts as complete; "+1\n" or "1\r\n" give false.
			if (flag.Equals("1\n"))
			{
				isCompleted = true;
			}
			return isCompleted;
		}

		public virtual void OperationComplete()
		{
			this.session.Write("*OPC\n");
		}

		public virtual void ClearStatus()
		{
			this.session.Write("*CLS\n");
		}

		public virtual void EnableStandardEventStatus()
		{
			this.session.Write("*ESE 255\n");
		}

		public virtual bool IsEnableStandardEventStatus()
		{
			bool isEnableStandardEventStatus = true;
			string flag = this.session.Query("*ESE?\n");
			// Any reply other than exactly "0\n" is taken as enabled.
			if (flag.Equals("0\n"))
			{
				isEnableStandardEventStatus = false;
			}
			return isEnableStandardEventStatus;
		}

		public virtual int QueryStandardEventStatusRegister()
		{
			string queryStr = this.session.Query("*ESR?\n");
			// Drops the trailing terminator before parsing, so "32\n" becomes 32; an empty reply
			// makes Substring throw ArgumentOutOfRangeException.
			int eventStatus = Convert.ToInt32(queryStr.Substring(0, queryStr.Length - 1));
			return eventStatus;
		}

		public virtual void EnableSeviceRequest()
		{
			this.session.Write("*SRE 255\n");
		}

		public virtual bool IsEnableSeviceRequest()
		{
			bool isEnableSeviceRequest = true;
			string flag = this.session.Query("*SRE?\n");
			if (flag.Equals("0\n"))
			{
				isEnableSeviceRequest = false;
			}
			return isEnableSeviceRequest;
		}

		public virtual int ReadStatusByte()
		{
			string queryStr = this.session.Query("*STB?\n");
			// Same parsing as the event register, so "64\n" gives 64.
			int status = Convert.ToInt32(queryStr.Substring(0, queryStr.Length - 1));
			return status;
		}

		public virtual string QuerySelfTest()
		{
			return this.session.Query("*TST?\n");
		}

		public virtual void WaiteToContinue()
		{
			this.session.Write("*WAI\n");
		}
	}

}
