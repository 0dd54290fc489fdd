/*
 * Tests the world simulation: how pieces come loose from the cube, the aim line, moving obstacles,
 * the turning cube, a piece leaving the play area, the editor tools and the camera. Each test
 * advances time with Host.Run and checks positions, velocities, counts or UI text.
 */
using System.Linq;
using System.Reflection;
using _SmashCube;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : GameTests
{
    [Fact]
    public void PiecesFallOnlyWhenNoPathLinksThemToTheBottomLayer()
    {
        Play();
        var product = Game.target.GetComponent<VoxelProduct>();
        // The 27 pieces form a 3 by 3 by 3 grid indexed by internalPosition; the roots are the
        // nine with y 0.
        var roots = product.Pieces.Where(p => p.internalPosition.y == 0).ToList();
        // Removing the three roots with z 0 still leaves every other piece a path to the bottom
        // layer, so nothing falls.
        roots.Where(p => p.internalPosition.z == 0).ToList().ForEach(p => product.RemovePiece(p.internalPosition));
        Host.Run(0.1f);
        Assert.Equal(27, PiecesOnCube);
        // The left counter reads 24 of 27 pieces, 88.9%, shown rounded down.
        Assert.Equal("88%", Object.FindObjectOfType<VoxelPieceLeft>().GetComponent<Text>().text);

        // With all nine roots removed no piece keeps a path to the bottom; after two seconds 9
        // pieces still carry the cube layer and the level is won.
        roots.ForEach(p => product.RemovePiece(p.internalPosition));
        Host.Run(2);
        Assert.Equal(9, PiecesOnCube);
        Assert.True(ui.nextLevelUI.activeSelf);
    }

    [Fact]
    public void NextDragCleansTheAimLine()
    {
        Play();
        Throw();
        Host.Run(5);
        var aim = Object.FindObjectOfType<AimLine>();
        Assert.NotEmpty(aim.worldPoints);
        // Pressing the mouse starts a new drag, which clears the old line down to one point.
        Input.SetMouse(new Vector3(540, 200, 0), true);
        Host.Frame();
        Assert.Empty(aim.worldPoints);
        Assert.Equal(1, aim.GetComponent<LineRenderer>().positionCount);
    }

    [Fact]
    public void ObstaclesMoveWrapPushAndBounce()
    {
        Open();
        var mover = Object.Instantiate(Game.obstacleGroup.obstacles[1], Vector3.zero, Quaternion.identity);
        var pendulum = Object.Instantiate(Game.obstacleGroup.obstacles[0], new Vector3(-5, 5, 0), Quaternion.identity);
        var pingPong = Object.Instantiate(Game.obstacleGroup.obstacles[2], new Vector3(5, 5, 0), Quaternion.identity);
        Host.Run(1);
        // One second in, the mover has gone 0.5 along x; by 2.1 seconds it is back between 0 and
        // 0.2.
        Assert.Equal(0.5f, mover.transform.position.x, 1);
        Assert.Equal(2, pendulum.GetComponent<Rigidbody>().velocity.x, 3);
        var bounced = pingPong.GetComponentsInChildren<PingPongVoxel>()[0].GetComponent<Rigidbody>().velocity;
        Assert.True(bounced.y > 0 && bounced.z == 0);
        // The bounce points up with no z part and has speed 3.
        Assert.Equal(3, bounced.magnitude, 3);
        Host.Run(1.1f);
        Assert.InRange(mover.transform.position.x, 0, 0.2f);
    }

    [Fact]
    public void RotatableCubeTurnsAboutItsCentreOnItsAdjustment()
    {
        Play();
        Game.GoToLevel(2);
        Host.Run(2);
        var product = Game.target.GetComponent<VoxelProduct>();
        var middle = product.Pieces.First(p => p.internalPosition.Equals(new Vector3Int(1, 1, 1))).transform;
        float turned = Game.target.eulerAngles.y;
        Host.Run(0.5f);
        // Adding 360 before the modulo keeps a turn past 0 positive: from 330 to 34 gives (34 -
        // 330 + 360) % 360 = 64.
        Assert.Equal(64, (Game.target.eulerAngles.y - turned + 360) % 360, 0);
        // The middle piece (1,1,1) stays at the bounds centre, so the cube turns about its centre.
        Assert.True(Vector3.Distance(middle.position, product.Bounds.center) < 0.01f);

        var adjustment = Game.target.parent;
        Assert.NotNull(adjustment.GetComponent<Adjustment>());
        // Moving the parent carries the cube and its turning centre along.
        adjustment.position += new Vector3(0, 0, 2);
        Assert.True(Vector3.Distance(middle.position, product.Bounds.center + new Vector3(0, 0, 2)) < 0.01f);
    }

    [Fact]
    public void APieceThatLeavesThePlayAreaIsDestroyed()
    {
        Play();
        var piece = Game.target.GetComponent<VoxelProduct>().Pieces[0];
        piece.ShotByPlayer(0, Vector3.zero, 1, 0, ForceMode.VelocityChange);
        Host.Frame();
        // At 50 per second along negative z, the piece is still there after one second and gone
        // after three in all.
        piece.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -50);
        Host.Run(1);
        Assert.True(piece != null);
        Host.Run(2);
        Assert.True(piece == null);
    }

    [Fact]
    public void EditorMenuItemsOptimizeFetchAndMeasure()
    {
        Program.BuildScene("LevelEditor");
        var product = Object.Instantiate(Game.voxelGroup.voxelProducts[0]);
        var model = new GameObject("Model").AddComponent<BoxCollider>();
        // A box centred at x -1 with size 1 spans x -1.5 to -0.5, three wide in y and z.
        model.transform.position = new Vector3(-1, 0, 0);
        model.size = new Vector3(1, 3, 3);
        model.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var tool = new GameObject("Optimizer");
        // The tool is inactive while it is set up, so its Awake and OnEnable run only at
        // SetActive(true), after product has been set.
        tool.SetActive(false);
        var trigger = tool.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = Vector3.one * 0.5f;
        var optimizer = tool.AddComponent<OptimizedVoxel>();
        // product is private, so it is set through reflection.
        typeof(OptimizedVoxel).GetField("product", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(optimizer, product);
        tool.SetActive(true);

        optimizer.OptimizeVoxel();
        Host.Run(2);
        product.FetchVoxelPieces();
        // Nine pieces remain, all in the model's column at x -1.
        Assert.Equal(9, product.Pieces.Count);
        Assert.All(product.Pieces, p => Assert.Equal(-1, p.transform.position.x));
        Assert.Equal(new Vector3(1.5f, 3, 3).ToString(), product.Bounds.size.ToString());
    }

    [Fact]
    public void CameraFollowsTheBallShakesWidensAndReturns()
    {
        Play();
        var view = Object.FindObjectOfType<CameraController>().transform;
        var rest = view.position;
        // The shake moves the camera at once, and it settles back within a second.
        Game.ShakeCamera();
        Assert.NotEqual(rest.ToString(), view.position.ToString());
        Host.Run(1);
        Assert.True(Vector3.Distance(rest, view.position) < 0.01f);

        Throw();
        Host.Run(0.1f);
        // A tenth of a second after the throw the camera has moved more than 0.3 forward in z; by
        // 1.6 seconds it has pulled back more than 3, and 8 seconds later it is back at rest.
        Assert.True(view.position.z > rest.z + 0.3f);
        Host.Run(1.5f);
        Assert.True(view.position.z < rest.z - 3);
        Host.Run(8);
        Assert.True(Vector3.Distance(rest, view.position) < 0.05f);
    }
}
