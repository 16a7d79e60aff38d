/// <summary>
/// Story and progress flags, kept in the save by their number (GameSave.progressFlags).
/// </summary>
public enum eProgressFlags
{
	Warden_HasTorch,
	Warden_HasSling,
	Warden_MedeiraUnlocked,
	Warden_BittUnlocked,
	Boss_01_Defeated,
	Boss_02_Defeated,
	Neg_HideTargetReticle,
	Campfire_Fireshrine,
	Campfire_Sewer,
	Campfire_Town,
	Campfire_Gatehouse,
	Campfire_Pyramid01,
	Campfire_Pyramid02,
	Campfire_Pyramid03,
	Campfire_Grove01,
	Campfire_Grove02,
	Campfire_Grove03,
	Campfire_Factorum01,
	Campfire_Factorum02,
	Campfire_Factorum03,
	Campfire_Climb,
	Riddle_TownBinary,
	Riddle_TownNyona,
	Riddle_Chasm,
	Riddle_Pyramid,
	Riddle_Grove,
	Riddle_WaterWing,
	Riddle_LavaWing,
	Riddle_Climb
}
