/* Stand-in for Windows' winmm.dll: PlaySound prints what it was asked (no sound device here). */
#include <stdio.h>

long PlaySound(const char *name, long module, long flags)
{
	printf("winmm: PlaySound(%s,flags=0x%lx)\n", name ? name : "(null)", flags);
	fflush(stdout);
	return 1;
}
