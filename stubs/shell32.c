/*
 * Stands in for Windows' shell32.dll, for running Disk Audit under Mono on Linux.
 * Only the functions that Disk Audit calls, working on this machine's files.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

#define CSIDL_DRIVES 0x11

#define SHGFI_OPENICON 0x2
#define SHGFI_PIDL 0x8
#define SHGFI_ICON 0x100
#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_SYSICONINDEX 0x4000

typedef struct {
    void *hIcon;
    int iIcon;
    unsigned dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

/* an item handed out by SHGetSpecialFolderLocation: the special folder it stands for */
typedef struct {
    int csidl;
} ITEMIDLIST;

/* the kinds of item that SHGFI_SYSICONINDEX tells apart */
enum { ICON_DRIVE = 1, ICON_FOLDER, ICON_OPEN_FOLDER, ICON_FILE };

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);

/* a blank 16x16 32bpp ARGB bitmap of libgdiplus, which Mono takes as an icon handle */
static void *new_icon(void)
{
    void *bitmap = NULL;
    GdipCreateBitmapFromScan0(16, 16, 0, 0x26200A, NULL, &bitmap);
    return bitmap;
}

/* a folder is the root of a drive when it is a mount point, or the root itself */
static int is_drive_root(const char *path, const struct stat *st)
{
    char parentPath[4096];
    struct stat parent;
    snprintf(parentPath, sizeof parentPath, "%s/..", path);
    if (stat(parentPath, &parent) != 0)
        return 0;
    return st->st_dev != parent.st_dev || st->st_ino == parent.st_ino;
}

int SHGetSpecialFolderLocation(void *owner, int csidl, ITEMIDLIST **pidl)
{
    *pidl = malloc(sizeof(ITEMIDLIST));
    (*pidl)->csidl = csidl;
    return 0; /* S_OK */
}

void *SHGetFileInfo(const void *item, unsigned attributes, SHFILEINFO *info, int size, unsigned flags)
{
    struct stat st;
    const char *path = item;
    const char *name;

    if (flags & SHGFI_ICON)
        info->hIcon = NULL;

    if (flags & SHGFI_PIDL)
    {
        /* the computer is the only special folder that is known here */
        if (((const ITEMIDLIST *)item)->csidl != CSIDL_DRIVES)
            return NULL;
        if (flags & SHGFI_DISPLAYNAME)
            gethostname(info->szDisplayName, sizeof info->szDisplayName);
        if (flags & SHGFI_ICON)
            info->hIcon = new_icon();
        return (void *)1;
    }

    if (stat(path, &st) != 0)
        return NULL;

    if (flags & SHGFI_DISPLAYNAME)
    {
        name = strrchr(path, '/');
        name = (name == NULL || name[1] == '\0') ? path : name + 1;
        snprintf(info->szDisplayName, sizeof info->szDisplayName, "%s", name);
    }
    if (flags & SHGFI_SYSICONINDEX)
    {
        if (!S_ISDIR(st.st_mode))
            info->iIcon = ICON_FILE;
        else if (is_drive_root(path, &st))
            info->iIcon = ICON_DRIVE;
        else
            info->iIcon = (flags & SHGFI_OPENICON) ? ICON_OPEN_FOLDER : ICON_FOLDER;
    }
    if (flags & SHGFI_ICON)
        info->hIcon = new_icon();
    return (void *)1;
}
