using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
	/// <summary>
	/// Проверка порта сервера: порт должен быть свободен или уже слушаться (сервером платформы)
	/// </summary>
	public class PortFreeProblem : IProblem
	{
		int _port;

		public PortFreeProblem(int port)
		{
			_port = port;
		}

		/// <summary>
		/// A port outside 1..65535 is an error. A port that cannot be bound is reported as a
		/// warning: it is held by the running server or by another program.
		/// </summary>
		public CheckResult Check(Dictionary<string, object> param)
		{
			CheckResult res = new CheckResult();
			if (_port <= IPEndPoint.MinPort || _port > IPEndPoint.MaxPort)
			{
				res.ProcessMessage(TR.Translate("AV4PyA-135", "Invalid port number:") + " " + _port, CheckResult.MessageType.Error, true);
				return res;
			}
			if (!CanBind(_port))
			{
				res.ProcessMessage(string.Format(TR.Translate("AV4PyQ-136", "Port {0} is busy: it is used by the running server or by another program."), _port), CheckResult.MessageType.Warning, true);
			}
			return res;
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			return Check(param);	// Занятый другой программой порт программно не освободить
		}

		public bool NeedFix()
		{
			return false;
		}

		static bool CanBind(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			try
			{
				listener.Start();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
