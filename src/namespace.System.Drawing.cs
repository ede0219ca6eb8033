namespace System.Drawing
{
	class Color
	{
	}
}
