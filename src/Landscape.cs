using System.Collections.Generic;
using UnityEngine;

// Landscape setup
[System.Serializable]
public class NatureSetUpVariables
{
    // percent of the nature spots
    public float naturePercent;
    // Percentage increase of nature per row away from the center row
    public float distanceFromCenterMultiplier;
}

// Landscape setup
[System.Serializable]
public class LandscapeSetUpVariables
{
    // Maximal amount of land in both directions
    public int xDirectionMaxLand;
    public int yDirectionMaxLand;

    // Maximal size of the land (scale)
    public int bigLandMaxSize;

    // Prefab of land models
    public GameObject[] landModels;

    public float pathConvertionTime;

    // Private landscape generation variables
    private int landModelIndex;
    private float rotation;

    public GameObject GetNextLandModel()
    {
        GameObject model = landModels[landModelIndex];
        landModelIndex = (landModelIndex + 1) % landModels.Length;
        // Logs the index on every call.
        Debug.Log(landModelIndex);
        return model;
    }

    public float GetNextRotation()
    {
        float rot = rotation;
        // Swaps between the first value and 180 degrees more on each call.
        rotation += 180f;
        return rot;
    }
}

public class Landscape : MonoBehaviour
{
    // Setup variables
    public LandscapeSetUpVariables setupVariables;
    public NatureSetUpVariables natureSetupVariables;
    // Does the player have to pay for turns?
    public bool turnsAvailable;

    // Land prefab
    public Land landPrefab;
    public GameObject landNode;
    public Vector3 firstLandPosition;

    // First and last paths before and after the tutrial
    public Path[] firstPaths;
    public Path[] lastPaths;

    // Landscape generation related variables
    private Land[,] landMatrix;
    private Land[,] secondLandMatrix;
    private Land lastNode;
    private int numberOfTurns;

    // Turn price offset, so it doesn't overlap with the sliding panel while pre-visualizing the turn price on canvas
    public Vector3 visualTurnPriceOffset;

    // Turn price
    public ResourceAmount[] turnPrice;

    // Called before first frame update
    private void Awake()
    {
        // Turns start as allowed. RegisterCrucialPick later sets this from the resources the
        // player has.
        turnsAvailable = true;
    }

    // Called before first frame update
    private void Start()
    {
        GameController.controller.landscape = this;
    }

    // Generate the landscape
    public void Generate()
    {
        // Set up land matrices
        numberOfTurns = 0;
        turnsAvailable = true;
        landMatrix = new Land[setupVariables.xDirectionMaxLand, setupVariables.yDirectionMaxLand];

        // Set up first land layers (top and down layer will be empty, so the start layer and end layer are devoid of smaller lands to make sure the path remains equal in size)
        for (int x = 0; x < setupVariables.xDirectionMaxLand; x++)
        {
            for (int y = 0; y < setupVariables.yDirectionMaxLand; y++)
            {
                // The first and last rows stay empty, so the start and end rows keep no small
                // lands under them.
                if (y != 0 && y != setupVariables.yDirectionMaxLand - 1)
                {
                    // Rotating the coordinates by (-x+y, x+y) places the tiles on a diamond grid.
                    // For example, x=1 and y=2 give (1, 3).
                    landMatrix[x, y] = InstantiateLand(-x + y, y + x, y);
                    landMatrix[x, y].crucialPick += RegisterCrucialPick;

                    // Add neighbours
                    // Add right and left neighbours, up and down respectively
                    if (x > 0)
                    {
                        landMatrix[x, y].AddNeighbour(landMatrix[x - 1, y], false, true);
                    }
                    if (y > 0)
                    {
                        landMatrix[x, y].AddNeighbour(landMatrix[x, y - 1], false, true);
                    }
                }
            }
        }

        // The second layer sits between the first-layer cells, so it is one smaller in each
        // direction.
        secondLandMatrix = new Land[setupVariables.xDirectionMaxLand - 1, setupVariables.yDirectionMaxLand - 1];

        // Set up second lay of land, the ground level, which means the start, end and all lands above will not have extra lands set up below them
        // All other lands will have extra lands below them, which is visual overflow and makes it that the edges of the land are in line with the path
        // Generate second layer lands
        for (int x = 0; x < setupVariables.xDirectionMaxLand - 1; x++)
        {
            for (int j = 1; j < setupVariables.yDirectionMaxLand; j++)
            {
                // The x coordinate is one lower than the first layer's (-x+j-1 against -x+j), so
                // each tile lands between four first-layer tiles.
                secondLandMatrix[x, j - 1] = InstantiateLand(-x + j - 1, j + x, j);
                secondLandMatrix[x, j - 1].crucialPick += RegisterCrucialPick;

                // Add neighbours
                // Get neighbours from first land lass
                secondLandMatrix[x, j - 1].AddNeighbours(new Land[] { landMatrix[x, j - 1], landMatrix[x, j], landMatrix[x + 1, j - 1], landMatrix[x + 1, j] });

                // Add right and left neighbours, up and down respectively
                if (x > 0)
                {
                    secondLandMatrix[x, j - 1].AddNeighbour(secondLandMatrix[x - 1, j - 1], false, true);
                }
                if (j > 1)
                {
                    secondLandMatrix[x, j - 1].AddNeighbour(secondLandMatrix[x, j - 2], false, true);
                }
            }
        }

        // Set up last lands
        landMatrix[0, setupVariables.yDirectionMaxLand / 2].Activate();
        lastNode = landMatrix[setupVariables.xDirectionMaxLand - 1, setupVariables.yDirectionMaxLand / 2];
        lastNode.MakeEndNode();
    }

    // Load from savegame
    public void Load(List<PathLandData> pathLands, List<BuildspotData> buildSpots)
    {
        // Load all given path segments
        foreach (PathLandData path in pathLands)
        {
            // mainCode selects the path piece type and subCode the piece within it. Both must be
            // valid indexes.
            GameObject landObject = Instantiate(PrefabController.controller.pathLands[path.mainCode].lands[path.subCode], landNode.transform, false);
            landObject.transform.localPosition = new Vector3(path.x, path.y, path.z);
            landObject.transform.localEulerAngles = new Vector3(path.xRot, path.yRot, path.zRot);
        }

        // Load all given buildspots
        foreach (BuildspotData buildSpot in buildSpots)
        {
            BuildSpot buildSpotInstance = Instantiate(PrefabController.controller.buildSpot, landNode.transform, false);
            buildSpotInstance.transform.localPosition = new Vector3(buildSpot.x, buildSpot.y, buildSpot.z);
            buildSpotInstance.Load();
            // A build spot holds either nature or a tower, never both.
            if (buildSpot.nature)
            {
                buildSpotInstance.SetNature(buildSpot.natureType);
            }
            else
            {
                buildSpotInstance.SetTower(buildSpot.tower);
            }
        }
    }

    // Create the path after the auto-pick sequence is done
    private void CreatePathFromPickedLands()
    {
        // Convert all needed land objects into path raw data 
        Path[] solutionPath = GeneratePathFromSelectedLands();

        // Convert not-taken land to buildspot without smoke or converting animation
        for (int x = 0; x < landMatrix.GetLength(0); x++)
        {
            for (int y = 0; y < landMatrix.GetLength(1); y++)
            {
                ConvertLandToBuildspot(landMatrix[x, y]);
            }
        }

        // Convert not-taken land to buildspot without smoke or converting animation
        for (int x = 0; x < secondLandMatrix.GetLength(0); x++)
        {
            for (int y = 0; y < secondLandMatrix.GetLength(1); y++)
            {
                ConvertLandToBuildspot(secondLandMatrix[x, y]);
            }
        }

        // Instantiate paths and starting stations
        GameController.controller.InstantiateBuildingsAndMonsterSpawn(solutionPath);
    }

    // Register pick of turn or end node land to make sure prices are added right from the landscape
    private void RegisterCrucialPick(Vector3 worldPositionOfPick, bool endNodePicked, bool turnPicked)
    {
        // Create path if the end node was crucially picked
        if (endNodePicked)
        {
            // Reaching the end node is what builds the path and turns every other land into a
            // build spot.
            CreatePathFromPickedLands();
        }
        else
        {
            // Add or remove on the turn counter and then also the resource prices from the resource controller
            int newValue;
            if (turnPicked)
            {
                newValue = numberOfTurns + 1;
                // A new turn costs resources, and undoing a turn refunds them.
                ResourceController.controller.RemoveResources(turnPrice, worldPositionOfPick + visualTurnPriceOffset);
            }
            else
            {
                newValue = numberOfTurns - 1;
                ResourceController.controller.AddResources(turnPrice, worldPositionOfPick + visualTurnPriceOffset, true);
            }
            numberOfTurns = newValue;
            // Checked again after every change, so IsAvailable allows turns only when the next one
            // can be paid for.
            turnsAvailable = ResourceController.controller.AreResourcesAvailable(turnPrice);
        }
    }

    // Instantiate new land object
    private Land InstantiateLand(int x, int y, int yOriginal)
    {
        Land land = Instantiate(landPrefab, landNode.transform, false);
        land.SetCoord(x, y);
        PopulateLandWithNature(land, yOriginal);
        return land;
    }

    // Generate path from the currently picked land, including instantiation of special start and end paths (islands)
    private Path[] GeneratePathFromSelectedLands()
    {
        // List of path raw data (for loading)
        List<Path> paths = new List<Path>();

        // Set starting variables for end node and previously picked land
        Land previousLand = lastNode.previousLand;
        Land land = lastNode;

        // First pick was straight?
        bool firstStraight = false;

        // Get last land object, pick the material appropriately
        lastNode.ConvertToPath(PrefabController.controller.pathLands[0].lands[0], 0f, 0);
        // Walks back from the end node along previousLand, building path pieces from end to start,
        // then reverses them.
        paths.Add(new Path(
            Vector3.Lerp(lastNode.previousLand.GetOriginalPosition(), lastNode.GetOriginalPosition(), 0.5f),
             lastNode.GetOriginalPosition(), lastPaths[0].GetPathPoint(0)));

        Vector3 lastVector = paths[0].GetPathPoint(0);

        // Count picks for animation time delay
        int count = 1;

        // Loop through all picked lands until there are no more picked lands
        while (previousLand != null)
        {
            // Check if picked land is a turn
            if (previousLand.isTurn)
            {
                // Create path object with raw data
                Path turn = new Path(
                    Vector3.Lerp(previousLand.GetOriginalPosition(), previousLand.previousLand.GetOriginalPosition(), 0.5f),
                    previousLand.GetOriginalPosition(), Vector3.Lerp(previousLand.GetOriginalPosition(), land.GetOriginalPosition(), 0.5f));

                // If first pick was straingt, add reversed turn to make the paths connect better
                if (firstStraight)
                {
                    // After a run of straights, a link piece joins the end of the turn to the last
                    // path point.
                    paths.Add(new Path(turn.GetPathPoint(2), lastVector));
                }

                lastVector = turn.GetPathPoint(0);

                // Convert to path land with animation
                previousLand.ConvertToPath(PrefabController.controller.pathLands[1].lands[0], count * setupVariables.pathConvertionTime, count);

                paths.Add(turn);
                land = previousLand;
                previousLand = previousLand.previousLand;
                firstStraight = false;

                // Increase counter for next pick
                count++;
            }
            // Check if the pick was a straight land
            else if (previousLand.IsStraight())
            {
                // If picked land is straight, also check if there are 2 other straight lands
                firstStraight = true;
                // Up to three straight tiles in a row become one piece, chosen by
                // pathLands[pickNumber + 1]. Three straights use group 4.
                int pickNumber = (!previousLand.previousLand.IsStraight()) ? 1 : (!previousLand.previousLand.previousLand.IsStraight()) ? 2 : 3;

                for (int k = 0; k < pickNumber; k++)
                {
                    // The delay grows with count, so the tiles turn into path one at a time along
                    // the route.
                    previousLand.ConvertToPath(PrefabController.controller.pathLands[pickNumber + 1].lands[k], count * setupVariables.pathConvertionTime, count);
                    land = previousLand;
                    previousLand = previousLand.previousLand;
                    count++;
                }
            }
            // Path is fully traveled
            else
            {
                // Make final starting piece with special final island
                Path finalPath = new Path(
                    firstPaths[firstPaths.Length - 1].GetPathPoint(firstPaths[firstPaths.Length - 1].controlPoints.Length - 1),
                    previousLand.GetOriginalPosition(), Vector3.Lerp(previousLand.GetOriginalPosition(), land.GetOriginalPosition(), 0.5f));

                paths.Add(new Path(finalPath.GetPathPoint(2), lastVector));

                paths.Add(finalPath);
                // The start node is destroyed, not animated, because the first path pieces replace
                // it.
                Destroy(previousLand.gameObject);
                previousLand = null;
            }
        }

        // Create first paths
        for (int k = firstPaths.Length - 1; k >= 0; k--)
        {
            firstPaths[k].Instantiate();
            paths.Add(firstPaths[k]);
        }
        // Reversed so that the list runs from the first paths to the end node, followed by the
        // last paths.
        paths.Reverse();

        // Create last paths
        for (int k = 0; k < lastPaths.Length; k++)
        {
            lastPaths[k].Instantiate();
            paths.Add(lastPaths[k]);
        }

        return paths.ToArray();
    }

    // Populate land with nature spots
    private void PopulateLandWithNature(Land land, int yLandIndex)
    {
        // Calculate percent of nature spots with adequate multiplier
        int rowsFromCenter = Mathf.Abs(yLandIndex - setupVariables.yDirectionMaxLand / 2);
        // The chance of nature grows away from the centre row. For example, with 0.1 base and 0.05
        // multiplier, 3 rows out gives 0.25.
        float percent = natureSetupVariables.naturePercent + (rowsFromCenter) * natureSetupVariables.distanceFromCenterMultiplier;

        // Decide if nature spot is created according to the percent calculated above
        bool isCreated = Random.Range(0f, 1f) < percent;
        if (isCreated)
        {
            land.AddNature();
        }
    }

    // Convert lands (function for code reduction)
    private void ConvertLandToBuildspot(Land land)
    {
        // Not taken by a picked land, convert without smoke and animation
        if (land != null && !land.picked)
        {
            // A null check is needed, because the first layer's top and bottom rows have no land.
            land.ConvertToBuildspot();
        }
    }
}
