/*
 * Stands in for Windows' kernel32.dll, for running Disk Audit under Mono on Linux.
 * Only the functions that Disk Audit calls: the cluster size of a volume, and the space
 * that a file takes on it.
 */
#include <stdint.h>
#include <sys/stat.h>
#include <sys/statvfs.h>

#define BYTES_PER_SECTOR 512

static unsigned cap(uint64_t value)
{
    return value > 0xFFFFFFFFu ? 0xFFFFFFFFu : (unsigned)value;
}

int GetDiskFreeSpace(const char *root, unsigned *sectorsPerCluster, unsigned *bytesPerSector,
                     unsigned *freeClusters, unsigned *totalClusters)
{
    struct statvfs volume;
    if (statvfs(root, &volume) != 0)
        return 0;
    *bytesPerSector = BYTES_PER_SECTOR;
    *sectorsPerCluster = volume.f_frsize / BYTES_PER_SECTOR;
    *freeClusters = cap(volume.f_bavail);
    *totalClusters = cap(volume.f_blocks);
    return 1;
}

unsigned GetCompressedFileSize(const char *file, unsigned *fileSizeHigh)
{
    struct stat st;
    uint64_t size;
    if (stat(file, &st) != 0)
        return 0xFFFFFFFFu;
    size = (uint64_t)st.st_blocks * 512;
    *fileSizeHigh = (unsigned)(size >> 32);
    return (unsigned)size;
}
