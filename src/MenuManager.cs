/*
 * Fills the menu grid with one button per world, showing name, lives, image and any saved stars
 * and seconds. Clicking a button stores the world id in GameManager.currentStage and loads the
 * game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public GameObject baseStage;

    public Transform grid;
    // Start is called before the first frame update
    void Start()
    {
        for(int i =0; i< WorldsManager.worlds.Count; i++)
        {
            // A clone is used so the button data cannot alter the shared world list.
            WorldProperties newWorld = WorldsManager.CloneWorld(WorldsManager.worlds[i]);
            GameObject newStage = Instantiate(baseStage, grid);
            newStage.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = newWorld.name;
            newStage.transform.Find("Lifes").GetComponent<UnityEngine.UI.Text>().text = "x " + newWorld.lifes.ToString();
            newStage.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("WorldsImage/" + newWorld.id.ToString());
            // newWorld is declared inside the loop, so each lambda captures its own copy and its
            // own id.
            newStage.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => LoadStage(newWorld.id));


            // The {stars, seconds} record is written by GameManager on a win. Worlds never won
            // keep the template's text.
            if (PlayerPrefs.HasKey("World_" + newWorld.id.ToString()))
            {
                int[] data = PlayerPrefsX.GetIntArray("World_" + newWorld.id.ToString());
                newStage.transform.Find("Estrellas").GetComponent<UnityEngine.UI.Text>().text = data[0].ToString() + "/3";
                newStage.transform.Find("Segundos").GetComponent<UnityEngine.UI.Text>().text = data[1].ToString() + "seg";
            }

        }
    }


    void LoadStage(int _id)
    {
        GameManager.currentStage = _id;
        SceneManager.LoadScene(1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
