/*
 * Transfer form of a refiner set. The int helpers let DBRefinerSet store Purpose as an int, and
 * SetPurposeInt casts without checking, so 7 becomes an unnamed enum value.
 */
using System;

namespace telrizo.FOMO.Core.DTO
{
	public class RefinerSetData
	{
		public long Id { get; set; }
		public long UserID { get; set; }
		public RefinerPurposes Purpose { get; set; }
		public string Name { get; set; }
		public string ContentDataName { get; set; }
		public string ContentData { get; set; }
		public PelneVan.Core.BusinessStates State { get; set; }
		public int Version { get; set; }

		public int GetPurposeInt() { return (int)Purpose; }
		public void SetPurposeInt(int val) { Purpose = (RefinerPurposes)val; }
	}
}
