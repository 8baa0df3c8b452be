/*
 * Defines the request bodies for the account API's create-or-change and delete calls. Under
 * Json.NET, the DataContract and DataMember attributes give each property its camelCase JSON name.
 * Members without DataMember, such as the driver table, are left out of the JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alnotor.LK.Models
{
	[DataContract]
	public class DatabaseDTO
	{
		[DataMember(Name = "serverId")]
		public string ServerId { get; set; }
		
		[DataMember(Name = "databaseId")]
		public string DatabaseId { get; set; }

		[DataMember(Name = "databaseName")]
		public string DatabaseName { get; set; }

		[DataMember(Name = "databaseDescription")]
		public string DatabaseDescription { get; set; }

		[DataMember(Name = "createDate")]
		public string CreateDate { get; set; }

		[DataMember(Name = "clientId")]
		public string ClientId { get; set; }

		[DataMember(Name = "urls")]
		public string[] Urls { get; set; }

		[DataMember(Name = "productId")]
		public string ProductId { get; set; }

		[DataMember(Name = "productName")]
		public string ProductName { get; set; }

		[DataMember(Name = "productVersion")]
		public string ProductVersion { get; set; }

		[DataMember(Name = "serverVersion")]
		public string ServerVersion { get; set; }

		/// <summary>
		/// Code outside the class can set Marking only through SetMarking.
		/// </summary>
		[DataMember(Name = "marking")]
		public string Marking { get; private set; }

		/// <summary>
		/// Sets marking and checks if it null and driver is included in array. If true, assigns fixed marking for driver
		/// </summary>
		/// <param name="marking"></param>
		public void SetMarking(string marking)
		{
			// Example: given an empty marking and a ProductId equal to one of the table's keys,
			// Marking takes that key's value. A non-empty marking is always kept as given. A
			// ProductId that is not in the table, or matches a key only with different letter
			// case, leaves the empty marking unchanged.
			if (string.IsNullOrEmpty(marking) && ProductId != null && _1CDrivers.ContainsKey(ProductId))
				Marking = _1CDrivers[ProductId];
			else
				Marking = marking;
		}

		private readonly Dictionary<string, string> _1CDrivers = new Dictionary<string, string>
		{
			{ "77B4766E-2A56-4E46-8648-18D24D24D0FF", "MS-1C-WIFI-DRIVER" },
			{ "8DB44BEC-C1BA-48F1-BFE7-970BFF1FDDCB", "MS-1C-WIFI-DRIVER-PRO" },
			{ "49134246-DC95-4206-9E91-E9FBA1E925CB", "MS-1C-DRIVER" },
			{ "A8443F95-0A05-4191-A90D-12091C18AA36", "MS-1C-INVENTORY-CHECKING-DRIVER" }
		};
	}

	[DataContract]
	public class DatabaseForDeletionDTO
	{
		[DataMember(Name = "serverId")]
		public string ServerId { get; set; }
		
		[DataMember(Name = "databaseId")]
		public string DatabaseId { get; set; }

		[DataMember(Name = "clientId")]
		public string ClientId { get; set; }
	}
}
