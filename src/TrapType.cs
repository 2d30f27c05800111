/// <summary>
/// Trap variants, with All first and None partway through; member order fixes each integer value,
/// so inserting members shifts those after them.
/// </summary>
public enum TrapType
{
		All,
	
		Base1_0,
		Base9_0,
		Saw9_0,
		Stackes9_0,
		Dynamite9_0,
		Kapkan1_0,
		Stackes1_0,
		Slow1_0,
		None,

		Base1_1,
		Base1_2,
		Base9_1,
		Base9_2,
		Saw9_1,
		Saw9_2,
		Stackes9_1,
		Stackes9_2,
		Dynamite9_1,
		Dynamite9_2,
		Kapkan1_1,
		Kapkan1_2,
		Stackes1_1,
		Stackes1_2,
		Slow1_1,
		Slow1_2,

		Hammer9_1,
		Hammer9_2,
		Reaper9_1,
		Reaper9_2,
		Barricade,
		DisableFlyTrap1_1,
		DisableFlyTrap1_2
}
