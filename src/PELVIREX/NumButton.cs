/*
 * Page button: Init stores a container and page id, and Click passes that id to the container's
 * SetPage.
 */
using UnityEngine;


namespace PELVIREX
{
    public class NumButton : MonoBehaviour
    {
        GridContainer myConatiner;
        int myID;
        public void Init(GridContainer container, int id)
        {
            myConatiner = container;
            myID = id;
        }

        public void Click()
        {
            myConatiner.SetPage(myID, false, true);
        }
    }
}
