/*
 * Tracks one Addressables load handle of type T, with a loading flag and a load count.
 */
using UnityEngine.ResourceManagement.AsyncOperations;

public class jAddrCnt<T>
{
    public AsyncOperationHandle<T> handle;
    public bool isLoading = true;
    public int loadCnt = 0;
}
