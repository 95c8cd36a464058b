/*
 * On Awake, builds the save queue bound to this object's InitHttp.
 */
using UnityEngine;

public class PersistencyManager : MonoBehaviour
{
    public QueueHttpController queueHttpController;

    void Awake()
    {
        queueHttpController = new QueueHttpController(GetComponent<InitHttp>());
    }
}
