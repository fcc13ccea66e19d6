/* Stand-in for the assistant service WxdOfflineServer.exe, another program that cannot be had here.
   It does no work: it only stays running until it is ended, so that ReStartProcess can end and start it. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
