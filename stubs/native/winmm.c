/* Stand-in for Windows' winmm.dll: PlaySound prints what it was asked (no sound device here). */
#include <stdio.h>

int PlaySound(const char *name, void *module, unsigned int flags)
{
	printf("winmm: PlaySound(%s,flags=0x%x)\n", name ? name : "(null)", flags);
	fflush(stdout);
	return 1;
}
