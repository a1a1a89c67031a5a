/*
 * Ship resource configuration: the morale recovery resource and the list of consumable resources.
 */
using System.Collections.Generic;
using Common.Models.CommonResources;
using Warship.Runtime.Data;

namespace Warship.Models.Data
{
	public class WarshipResources
	{
		public RecoveryResource Morale { get; set; }
		public List<ConsumableResource> Consumables { get; set; }
		public WarshipResources()
		{
		}
	}
}
