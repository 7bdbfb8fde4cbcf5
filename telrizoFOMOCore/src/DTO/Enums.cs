/*
 * Enums for push types, refiner purposes and payment states. Explicit values keep stored ints
 * stable, and the refiner aliases share values with Summary and Signals.
 */
using Central_API.DTO;
using PelneVan.Core;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross.ViewModels;
using System;

namespace telrizo.FOMO.Core.DTO
{
    	public enum FOMOPushTypes
    	{
    		Signal=0,
    		EditorSignal=1,
    		News=2,
    		Misc=3,
    	}

	public enum RefinerPurposes
	{
		NA=0,
		Summary=1,
		Signals=2,
		Config_ViewData_Fetch=Summary,
		Config_ViewData_Delete=Signals,
	}

	/// <summary>
	/// Created is zero, so HasFlag(Created) is true for every value. Paid and Confirmed together
	/// make 3.
	/// </summary>
	[Flags]
	public enum ProductPaymentStates
	{
		Created=0,
		Paid=1,
		Confirmed=2,
	}
}
