using UnityEngine;

/// <summary>
/// Crop timer: growth finishes on the stored year, month and day.
/// </summary>
public class CropStruct {

	public string SeedId = null; // id of seed/sapling/babymachine
	public string ResultId = null; // if seed_id returns a babymachine, this id will point to the corresponding babymachinesapling
	public int Index = 0; // index into storage
	public int YearFinish; // until these three numbers
	public int MonthFinish;
	public int DayFinish;

	public Constants.CropState State;


	public CropStruct() {
		SeedId = null;
		State = Constants.CropState.None;
	}

	public void InitInfo(string id, int ind, string res, GameTimeObject dateFinish) {
		SeedId = id;
		Index = ind;
		ResultId = res;
		YearFinish = dateFinish.Year;
		MonthFinish = dateFinish.Month;
		DayFinish = dateFinish.Day;

		// Initializing always restarts the crop at the Seed state.
		State = Constants.CropState.Seed;
	}
}
