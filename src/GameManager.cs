/*
 * Runs one stage. It builds the player and enemy grid for the world chosen by the static
 * currentStage, then each frame moves the player and fires on Space, counts elapsed time and,
 * unless paused, steps the grid sideways and fires enemy shots. The live grid is savedEnemies.
 * EnemyControl and PlayerControl call DestroyEnemy and GetDamage when hits land. An emptied grid
 * with the player alive saves stars and time and shows the win panel. Running out of lives or a
 * grid sinking too low destroys the player and shows game over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    GameObject player;
    public float speedPlayer;

    public GameObject bulletPlayer;

    public GameObject bulletEnemy;

    public GameObject explosion;

    public GameObject shootPlayer;

    public GameObject damageAll;

    public GameObject DisparoEnemy;

    /// <summary>
    /// countRate is the time since the last player shot; fireRate is the minimum gap between shots.
    /// </summary>
    float countRate, fireRate;

    WorldProperties currentWorld;

    public Vector2 initPos;

    /// <summary>
    /// Rows of live enemy objects. Rows are dropped when emptied, so every stored row has at least
    /// one enemy.
    /// </summary>
    List<List<GameObject>> savedEnemies;

    /// <summary>
    /// countMove accumulates time until it exceeds rateMove, which shrinks after each drop.
    /// </summary>
    float countMove, rateMove;

    bool moveRight;

    /// <summary>
    /// When true, EnemiesUpdate and ShootEnemy are skipped, both during the pause at a wall and
    /// after the stage ends.
    /// </summary>
    bool stopEnemies;

    float shootCount, shootRate;

    /// <summary>
    /// Static so it survives SceneManager.LoadScene; MenuManager.LoadStage and ReloadLevel set it
    /// before loading the game scene.
    /// </summary>
    public static int currentStage;

    float totalTime;

    public UnityEngine.UI.Text timeText;

    public GameObject escapeMenu;

    public GameObject gameOver;
    public GameObject youWin;

    void Start()
    {
        
        PrintStage(currentStage);
        gameOver.SetActive(false);
        youWin.SetActive(false);
        
    }

    /// <summary>
    /// Builds the player and the enemy grid for one world. The grid is one list per row that holds
    /// an enemy, and an id of zero or any unknown id leaves a gap in that row.
    /// </summary>
    void PrintStage(int _id)
    {
        currentWorld = WorldsManager.GetWorldByID(_id);

        player = new GameObject("Player");
        player.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Player");
        // y = -7 matches the height PlayerUpdate snaps back to when clamping x.
        player.transform.position = new Vector2(0, -7);
        player.AddComponent<BoxCollider2D>();
        Rigidbody2D rb2d = player.AddComponent<Rigidbody2D>();
        rb2d.gravityScale = 0;
        rb2d.freezeRotation = true;
        player.AddComponent<PlayerControl>().manager = this;

        // Timers are reset here because a fresh scene load builds a new stage.
        fireRate = 0.5f;
        totalTime = 0;
        rateMove = 0.5f;
        shootRate = 2;
        moveRight = true;

        savedEnemies = new List<List<GameObject>>();
        for(int i = 0; i < currentWorld.enemies.Count; i++)
        {
            List<GameObject> enemyRow = new List<GameObject>();
            for(int j = 0; j < currentWorld.enemies[i].Count; j++)
            {
                EnemyProperties enemyProperties = EnemyManager.GetEnemyByID(currentWorld.enemies[i][j]);
                if (enemyProperties != null)
                {
                    GameObject enemy = new GameObject("Enemy");
                    enemy.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(enemyProperties.spriteName);
                    // One world unit per column and row. For example, with initPos (-10, 5), row 1
                    // column 2 lands at (-8, 4).
                    enemy.transform.position = new Vector2(initPos.x + j, initPos.y - i);
                    enemy.AddComponent<BoxCollider2D>();
                    EnemyControl newEnemy= enemy.AddComponent<EnemyControl>();
                    newEnemy.manager = this;
                    newEnemy.enemy = enemyProperties;
                    enemy.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("AnimEnemies/" + enemyProperties.id.ToString());
                    
                    enemyRow.Add(enemy);
                }
            }
            // Skipping empty rows keeps the rule that ShootEnemy relies on when it picks a random
            // enemy inside a random row.
            if (enemyRow.Count > 0)
                savedEnemies.Add(enemyRow);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The player and the clock always update; enemy movement and shooting only run while not
        // paused.
        PlayerUpdate();
        TimeControl();
        if(!stopEnemies)
        {
            EnemiesUpdate();
            ShootEnemy();
        }
        
    }

    void TimeControl()
    {
        totalTime += Time.deltaTime;
        timeText.text = "Time " + ((int)totalTime).ToString();
        // Once the player is gone after a win or a loss, the timer text is blanked and the escape
        // menu is pushed off screen.
        if (player==null)
        {
            timeText.text = " ";
            escapeMenu.transform.position = new Vector3(-400, -400, -400);
        }

        

        // The player is set to null after a win or a loss, so this block runs only once per stage,
        // and never after a loss.
        if (savedEnemies.Count <= 0 && player != null)
        {
            // Thresholds are tested in the order star3, star2, star1, and the first one above
            // totalTime wins. With star3 = 30, star2 = 60 and star1 = 90, a time of 45 gives 2
            // stars, and 90 or more gives 0.
            int currentStars = 0;
            if (totalTime < currentWorld.star3)
            {
                currentStars = 3;
            }
            else if(totalTime < currentWorld.star2)
            {
                currentStars = 2;
            }
            else if (totalTime < currentWorld.star1)
            {
                currentStars = 1;
            }


            bool saveData = true;

            // The stored array is {stars, seconds}, the layout MenuManager reads. An older record
            // is kept only when its seconds are strictly lower; a tie is overwritten.
            if (PlayerPrefs.HasKey("World_" + currentStage.ToString()))
            {
                if (PlayerPrefsX.GetIntArray("World_" + currentStage.ToString())[1] < (int)totalTime)
                {
                    saveData = false;
                }
            }
            
            if(saveData)
            {
                PlayerPrefsX.SetIntArray("World_" + currentStage.ToString(), new int[] { currentStars, (int)totalTime });
            }

            player = null;
            youWin.SetActive(true);

        }
            
    }

    void PlayerUpdate()
    {
        if(player!=null){
            // The horizontal axis value in the range -1..1 scales speedPlayer.
            player.transform.Translate(Vector2.right * Input.GetAxis("Horizontal") * speedPlayer * Time.deltaTime);

            // Clamps x to ±13 and also resets y to -7.
            if (player.transform.position.x > 13)
            {
                player.transform.position = new Vector2(13, -7);
            }
            else if (player.transform.position.x < -13)
            {
                player.transform.position = new Vector2(-13, -7);
            }

            // The counter keeps growing while Space is up, so the first press after a pause fires
            // at once; holding Space fires at most every 0.5 s.
            countRate += Time.deltaTime;
            if (countRate >= fireRate && Input.GetKey(KeyCode.Space))
            {
                // The shootPlayer prefab spawns at this manager's position, while the bullet
                // spawns at the player.
                Instantiate(shootPlayer, transform.position, Quaternion.identity);
                Instantiate(bulletPlayer, player.transform.position, Quaternion.identity);
                countRate = 0;
            }
        }
    }

    /// <summary>
    /// Every rateMove seconds the whole grid steps one unit in the current direction, and then the
    /// walls are checked.
    /// </summary>
    void EnemiesUpdate()
    {
        if(savedEnemies.Count>0)
        {
            countMove += Time.deltaTime;
            if (countMove > rateMove)
            {
                countMove = 0;
                for (int i = 0; i < savedEnemies.Count; i++)
                {
                    for(int j=0; j < savedEnemies[i].Count; j++)
                    {
                        savedEnemies[i][j].transform.position = new Vector2(savedEnemies[i][j].transform.position.x + (moveRight ? 1 : -1), savedEnemies[i][j].transform.position.y);
                    }
                }
                

                CheckLimits();
            }
        }
        else
        {
            // An empty grid pauses enemies, which also stops the ShootEnemy calls in Update.
            stopEnemies = true;
        }
    }

    /// <summary>
    /// The right wall is |initPos.x| and the left wall is initPos.x. With initPos.x = -10, enemies
    /// bounce between -10 and 10.
    /// </summary>
    void CheckLimits()
    {
        for (int i = 0; i < savedEnemies.Count; i++)
        {
            for (int j = 0; j < savedEnemies[i].Count; j++)
            {
                if (moveRight)
                {
                    if (savedEnemies[i][j].transform.position.x >= Mathf.Abs(initPos.x))
                    {

                        // At a wall the grid pauses for rateMove seconds; then EnemyBoost drops it
                        // a row and StartEnemies resumes movement. The return ensures one reversal
                        // per step, even if many enemies touch the wall.
                        Invoke("EnemyBoost", rateMove);
                        stopEnemies = true;
                        Invoke("StartEnemies", rateMove);
                        moveRight = false;
                        return;
                    }
                }
                else
                {
                    if (savedEnemies[i][j].transform.position.x <= initPos.x)
                    {
                        Invoke("EnemyBoost", rateMove);
                        stopEnemies = true;
                        Invoke("StartEnemies", rateMove);
                        moveRight = true;
                        return;
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Cancelling the pending StartEnemies keeps enemies paused after the stage ends.
    /// </summary>
    void ClearStage()
    {
        CancelInvoke("StartEnemies");
        stopEnemies = true;
        for (int i = 0; i < savedEnemies.Count; i++)
        {
            for (int j = 0; j < savedEnemies[i].Count; j++)
            {
                Destroy(savedEnemies[i][j]);
            }
        }
        savedEnemies = new List<List<GameObject>>();
    }

    void StartEnemies()
    {
        stopEnemies = false;
    }

    /// <summary>
    /// Lowers every enemy by one unit. If any enemy reaches y &lt;= -initPos.y (for example -5 when
    /// initPos.y is 5), the player loses.
    /// </summary>
    void EnemyBoost()
    {
        for (int i = 0; i < savedEnemies.Count; i++)
        {
            for (int j = 0; j < savedEnemies[i].Count; j++)
            {
                savedEnemies[i][j].transform.position = new Vector2(savedEnemies[i][j].transform.position.x, savedEnemies[i][j].transform.position.y - 1);
                if (savedEnemies[i][j].transform.position.y <= -initPos.y)
                {
                    DeadPlayer();
                    gameOver.SetActive(true);
                    // DeadPlayer has cleared the grid, so the loop stops here.
                    return;
                }
            }
        }
        // Each drop speeds movement up by 0.05 s per step, down to a floor of 0.1. Starting from
        // 0.5, the floor is reached after 8 drops.
        rateMove -= 0.05f;
        if (rateMove <= 0.1f)
            rateMove = 0.1f;
    }

    /// <summary>
    /// A linear search by reference; an object not in the grid is ignored.
    /// </summary>
    public void DestroyEnemy(GameObject _enemy)
    {
        for (int i = 0; i < savedEnemies.Count; i++)
        {
            for (int j = 0; j < savedEnemies[i].Count; j++)
            {
                if(savedEnemies[i][j] == _enemy)
                {
                    Instantiate(damageAll, transform.position, Quaternion.identity);
                    Instantiate(explosion, _enemy.transform.position, Quaternion.identity);
                    savedEnemies[i].RemoveAt(j);
                    // Removing the emptied row keeps every stored row non-empty. The return right
                    // after keeps the shifted indexes from being reused.
                    if (savedEnemies[i].Count == 0)
                        savedEnemies.RemoveAt(i);
                    Destroy(_enemy);
                    return;
                }
            }
        }
    }

    void ShootEnemy()
    {
        if (savedEnemies.Count == 0)
            return;

        // The first enemy shot comes after 2 s, then every 0.5–1.5 s at random.
        shootCount += Time.deltaTime;
        if(shootCount>=shootRate)
        {
            shootCount = 0;
            shootRate = Random.Range(.5f, 1.5f);

            // The integer Random.Range excludes the upper bound, so both indexes are valid because
            // rows are never empty.
            int rowNumber = Random.Range(0, savedEnemies.Count);
            int enemyNumber = Random.Range(0, savedEnemies[rowNumber].Count);
            Instantiate(DisparoEnemy, transform.position, Quaternion.identity);
            Instantiate(bulletEnemy, savedEnemies[rowNumber][enemyNumber].transform.position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Called by PlayerControl when an enemy bullet hits. Each hit costs one of the world's lives,
    /// and zero lives ends the game.
    /// </summary>
    public void GetDamage()
    {
        Instantiate(damageAll, transform.position, Quaternion.identity);
        Instantiate(explosion, player.transform.position, Quaternion.identity);
        currentWorld.lifes--;
        if(currentWorld.lifes<=0)
        {
            DeadPlayer();
            gameOver.SetActive(true);
        }
    }

    /// <summary>
    /// Setting player to null halts PlayerUpdate and blocks the win check in TimeControl.
    /// </summary>
    void DeadPlayer()
    {
        Destroy(player);
        player = null;
        ClearStage();
        gameOver.SetActive(true);
    }

    /// <summary>
    /// Scene 0 is the menu and scene 1 is the game, the same indexes MenuManager uses.
    /// </summary>
    public void ReturnMenu()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The stage id must be set before loading so that the new scene's Start builds that world.
    /// </summary>
    public void ReloadLevel(int _id)
    {
        currentStage = _id;
        SceneManager.LoadScene(1);
    }

    public void NextMap()
    {
        SceneManager.LoadScene(0);
    }

}
