/*
 * Tree node that owns a list of server child nodes, which callers change in place.
 */
using System.Collections.Generic;

namespace Alnotor.ZalvaVik.ServerAdmin.ServerTree
{
	public class MainServerTreeNode : MainTreeNode
	{
		public List<ServerAppTreeNode> Servers
		{
			get
			{
				return _servers;
			}
		}
		private List<ServerAppTreeNode> _servers = new List<ServerAppTreeNode>();
	}
}
