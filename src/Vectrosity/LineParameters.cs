/*
 * Line-drawing option enums for type, visibility, brightness, joins and end caps; every enum
 * except LineType pins explicit integer values.
 */
using UnityEngine;

namespace Vectrosity
{
public enum LineType
{
	Continuous,
	Discrete
}

public enum Visibility
{
	Dynamic = 0,
	Static = 1,
	Always = 2,
	None = 3
}

public enum Brightness
{
	Fog = 0,
	None = 1
}

public enum Joins
{
	Fill = 0,
	Weld = 1,
	None = 2
}

public enum EndCap
{
	Front = 0,
	Both = 1,
	Mirror = 2,
	Back = 3,
	None = 4
}
}
