/* Stands in for the CAD host's native element calls. A descriptor is one heap block: int type
   (1 mesh, 2 cell), point count, face count, padding, then x y z doubles, then 1-based indices. */
#include <stdlib.h>
#include <string.h>

static void *newDescr(int type, int numPoints, int numFaces)
{
    int *descr = malloc(16 + numPoints * 24 + numFaces * 12);
    descr[0] = type;
    descr[1] = numPoints;
    descr[2] = numFaces;
    return descr;
}

/* Returns 0 and writes the new mesh's descriptor, or -1 and writes nothing. */
int createPolyfaceMesh(void **descr, const int *indices, int numIndices, const double *points,
    int numPoints, int numFaces)
{
    if (numFaces <= 0 || numIndices != numFaces * 3)
        return -1;
    for (int i = 0; i < numIndices; i++)
        if (indices[i] < 1 || indices[i] > numPoints)
            return -1;
    char *mesh = newDescr(1, numPoints, numFaces);
    memcpy(mesh + 16, points, numPoints * 24);
    memcpy(mesh + 16 + numPoints * 24, indices, numIndices * 4);
    *descr = mesh;
    return 0;
}

int createEmptyCellHeader(void **descr)
{
    *descr = newDescr(2, 0, 0);
    return 0;
}
