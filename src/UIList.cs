using UnityEngine;
using UnityEngine.UI;

namespace dc
{
    /// <summary>
    /// A scrolling list of nodes made from nodePrefab under content, one for each id from 1.
    /// </summary>
    public class UIList : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public GameObject content;
        public GameObject nodePrefab;

        /// <summary>
        /// Nodes already under content are reused, so showing the list again makes no new ones;
        /// every node is handed to OnInstantiateNode with its id.
        /// </summary>
        public void MakeList(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject node;
                if (i < content.transform.childCount)
                    node = content.transform.GetChild(i).gameObject;
                else
                    node = Instantiate(nodePrefab, content.transform);

                OnInstantiateNode(i + 1, node);
            }
        }

        public virtual void OnInstantiateNode(int index, GameObject node)
        {
        }
    }
}
