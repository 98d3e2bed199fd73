/*
 * Spawns a timed shower of pooled coins, each moved by its CheapPhysics component, and returns
 * them to the pool once they fall below yKill. DumpCoins starts a run. Update then turns the
 * per-frame rate into whole coins and places them in a left-to-right sweep across range.x, with
 * alternating z and a random spin. Looping sounds and the optional coin camera run alongside: the
 * sounds stop when the time runs out, and the camera turns off once the last coin is reclaimed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinDumper : MonoBehaviour {
    public bool doit;
    public float approxCoinWidth = 20f;
    public Camera coinCamera;
    public GameObject[] coinPrefabs;
    public Vector3 range;
    public float rate = 1f;
    public float denseCoinTime = 100f;
    public int maxCoins = 40;
    public float yKill;
    float theRate;
    public AudioClip[] coinSounds;
    List<AudioSource> asList;

    void Awake() {
        asList = new List<AudioSource>();

        obList = new List<GameObject>();
        freeQ = new Queue<GameObject>();

        // Pre-creates maxCoins + 1 inactive coins, cycling through coinPrefabs. Update spawns only
        // while fewer than maxCoins coins are live, so the free queue still holds at least two
        // coins whenever GetCoin is called.
        for (int i = 0; i <= maxCoins; ++i) {
            GameObject go = Instantiate(coinPrefabs[i % coinPrefabs.Length]) as GameObject;
            go.AddComponent<CheapPhysics>();
            PutCoin(go);
        }

        if (coinSounds != null) {
            foreach (AudioClip cs in coinSounds) {
                // One looping AudioSource per clip; PlaySounds and StopSounds start and stop them
                // all together.
                AudioSource a = gameObject.AddComponent<AudioSource>();
                a.playOnAwake = false;
                a.clip = cs;
                a.loop = true;
                a.volume = 0.5f;
                asList.Add(a);
            }
        }
        pos = gameObject.transform.position;
        dumpTime = 0;
        isActive = false;
        curCoinTotalF = 0f;
        curCoinTotalI = 0;
        theRate = rate;
    }

    void StopSounds() {
        foreach (AudioSource a in asList) {
            a.Stop();
        }
    }

    void PlaySounds() {
        foreach (AudioSource a in asList) {
            a.Play();
        }
    }

    GameObject GetCoin() {
        GameObject go = freeQ.Dequeue();
        go.active = true;
        go.renderer.enabled = true;
        return go;
    }

    void PutCoin(GameObject go) {
        go.renderer.enabled = false;
        go.active = false;
        freeQ.Enqueue(go);
    }

    public void DumpCoins(float numSeconds) {
        if (coinCamera) {
            coinCamera.enabled = true;
        }
        curCoinTotalF = 0f;
        curCoinTotalI = 0;
        dumpTime = numSeconds;

        theRate = rate;

        // Runs longer than denseCoinTime seconds spawn 1.5 times as many coins per frame. The
        // boost lasts until the next DumpCoins call or a doit reset.
        if (dumpTime > denseCoinTime) {
            theRate *= 1.5f;
        }

        PlaySounds();
        isActive = true;
        curX = -range.x;
    }

    public void StopCoins() {
        dumpTime = 0f;
    }

    public void KillCoins() {
        StopCoins();
        foreach (GameObject go in obList) {
            go.GetComponent<CheapPhysics>().act = false;
            PutCoin(go);
        }
        obList.Clear();
        StopSounds();
        if (coinCamera) {
            coinCamera.enabled = false;
        }
    }

    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// Returns a band half a coin wide that starts at the sweep position, then advances the sweep
    /// by one to three coin widths and wraps past the right edge. With range.x 100, width 20 and
    /// curX 90, the band is 90 to 100, and a step of 40 gives 130, which wraps to -70.
    /// </summary>
    void GetRangeX(out float min, out float max) {
        min = curX;
        max = curX + approxCoinWidth*0.5f;

        curX += Random.Range(approxCoinWidth, approxCoinWidth * 3f);
        if (curX > range.x) {
            curX -= range.x * 2f;
        }
    }

    float GetZ() {
        float zpick = toggleZ ? -range.z : range.z;
        toggleZ = !toggleZ;
        return zpick;
    }

    // Update is called once per frame
    void Update() {
        if (doit) {
            doit = false;
            theRate = rate;
        }
        if (isActive) {
            if (dumpTime > 0) {
                // Fractional rates accumulate across frames. At rate 0.4 the total goes 0.4, 0.8,
                // 1.2, so the third frame spawns one coin; at 1.5, frames alternate between one
                // and two coins.
                curCoinTotalF += theRate;
                int diff = Mathf.FloorToInt(curCoinTotalF) - curCoinTotalI;

                if (diff > 0) {
                    curCoinTotalI = Mathf.FloorToInt(curCoinTotalF);
                }

                // Coins owed while the live limit is reached are still counted as spawned and are
                // not made up later.
                if (obList.Count < maxCoins) {
                    for (int j = 0; j < diff && obList.Count < maxCoins; ++j) {

                        float xRangeMin = 0;
                        float xRangeMax = 0;
                        GetRangeX(out xRangeMin, out xRangeMax);

                        Vector3 pos1 = pos + new Vector3(Random.Range(xRangeMin,xRangeMax), Random.Range(-range.y, range.y), GetZ());
                        GameObject go = GetCoin();
                        CheapPhysics cp = go.GetComponent<CheapPhysics>();
                        cp.SetPos(pos1);
                        Vector3 axis = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f));
                        axis.Normalize();
                        float rotation = Random.Range(120f, 570f);
                        cp.SetRot(axis, rotation);
                        obList.Add(go);
                    }
                }
                dumpTime -= Time.deltaTime;
            } else {
                dumpTime = 0f;
                StopSounds();
                isActive = false;
            }
        }

        if (obList.Count > 0) {
            // Coins to reclaim are gathered first because obList cannot be modified while it is
            // being enumerated.
            List<GameObject> rList = new List<GameObject>();
            foreach (GameObject go in obList) {
                if (go.transform.position.y < yKill) {
                    go.GetComponent<CheapPhysics>().act = false;
                    rList.Add(go);
                }
            }
            foreach (GameObject go in rList) {
                obList.Remove(go);
                PutCoin(go);
            }

            if (obList.Count == 0 && (dumpTime <= 0f) && coinCamera) {
                coinCamera.enabled = false;
            }
        }
    }

    // private coin stuff
    List<GameObject> obList;
    Queue<GameObject> freeQ;
    private Vector3 pos;
    float dumpTime;
    bool isActive;
    float curCoinTotalF;
    int curCoinTotalI;
    bool toggleZ;
    float curX;
}
