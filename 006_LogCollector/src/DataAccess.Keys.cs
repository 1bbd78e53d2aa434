// Stands in for the obfuscator's hidden constant table (DataAccess.cs, left out of the build):
// the real table is not in the source. Only the member called is here; it returns 0, not its
// key, because the keys are taken as enum values (WizardSidebar's Dock = GetInt(43) refuses 43).
internal class DataAccess
{
	public static int GetInt(int key)
	{
		return 0;
	}
}
