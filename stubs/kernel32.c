/*
 * kernel32.c - stand-in for the one kernel32.dll call that AFDCore makes, SetDllDirectory.
 *
 * throughflow.RunThroughflow calls SetDllDirectory(appPath) so that Windows finds the SC90C
 * solver DLL in the program's folder. Under Mono the solver stand-in is found through the
 * dllmap in AFDCore.dll.config beside AFDCore.dll, so there is no search path to change:
 * the call only succeeds, as it does on Windows for an existing folder.
 */

int SetDllDirectory(const char *pathName)
{
	(void)pathName;
	return 1;
}
