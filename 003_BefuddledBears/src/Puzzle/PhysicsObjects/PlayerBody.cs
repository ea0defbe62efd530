namespace BefuddledBears.Puzzle.PhysicsObjects {
  using Dalvaria.Utils;
  using Players;
  using Microsoft.Xna.Framework;
  using FarseerPhysics.Dynamics;
  using FarseerPhysics.Collision.Shapes;
  using FarseerPhysics.Common;
  using FarseerPhysics.Factories;
  using Stage;
  using System;

  //C* The physical component of a player. That is, it has their position.
  public class PlayerBody : PhysicsObject, IUpdateEachFrame {
    //D* The origins, in pixels, of the aiming and body sprites within playerspritesheet.
    public static Vector2 BodyOrigin = new Vector2(16, 16);
    public static Vector2 ArmOrigin = new Vector2(6, 6);
    public static Vector2 AimOrigin = new Vector2(0, 1);
    public static Vector2 MarkerOrigin = new Vector2(8, 8);
    //D* How long, in pixels, the arm is.
    public const float ArmLength = 1f;
    //D* The radius of the player body.
    public const float BodyRadius = 0.5556f;

    private const float ArmorPeriod = .5f;

    private const float IdleRot = -.01f;
    //- degree / pixel
    private const float MoveRotMult = -8f;

    /// <summary>
    /// Indexed by PlayerIndex, so the index must be 0 to 3. Projectile also uses this table to keep
    /// shots from hitting their own shooter.
    /// </summary>
    public static readonly PhysicsObjectCollision[] PlayerCategories = new PhysicsObjectCollision[] { PhysicsObjectCollision.PlayerOne, PhysicsObjectCollision.PlayerTwo, PhysicsObjectCollision.PlayerThree, PhysicsObjectCollision.PlayerFour };
    
    //D* The rotation of the arm.
    public float ArmRotation {
      get { return armRotation; }
      set {
        // The value is kept in [-π, π]. Body.Rotation is only pushed while active, and Activate
        // re-applies armRotation when it turns on.
        armRotation = MathHelper.WrapAngle(value);
        if (this.Active)
          this.Body.Rotation = armRotation;
      }//set
    }//ArmRotation
    //D* The rotation of the face.
    public float BodyRotation {
      get { return bodyRotation; }
      set {
        bodyRotation = MathHelper.WrapAngle(value);
      }//set
    }//BodyRotation
    //D* For aiming items, your player index.
    public int PlayerIndex { get; private set; }
    //D* Whether the aiming sprite is visible and interesting.
    public bool AimVisible { get; private set; }
    //D* Whether the aiming marker is visible and interesting.
    public bool MarkerVisible { get; private set; }
    //D* Only valid if MarkerVisible. The aiming point.
    public BallScoring MarkerAiming { get { return Scene.Players[PlayerIndex].AimingAt; } }
    //D* The clockwise angle around where this body currently is.
    public float PositionAngle { get { return mover.Position; } }

    private Fixture mainFixture;
    private MovementCircle mover;
    private float armRotation;
    private float bodyRotation;
    private OnCollisionEventHandler cachedHandleCollision;
    private float armorRemaining;
    private bool armorActive;
    private bool playLootSFX;
    //D* Ctor.
    public PlayerBody(ScenePuzzle scene, int index) : base(scene) {
      PlayerIndex = index;
      AimVisible = false;
      // The handler is bound once here and attached when Activate first builds the body.
      cachedHandleCollision = HandleCollision;

      mover = new MovementCircle();
      // Needs Scene.Players[index] to already exist, since the speed is read from it.
      RefreshMovementSpeed();
    }//ctor

    //D* Tells our mover to check the player's settings again.
    public void RefreshMovementSpeed() {
      mover.MaxSpeed = Scene.Players[PlayerIndex].MovementSpeed;
      // Acceleration is twice the top speed, so full speed is reached in half a second. For
      // example, MaxSpeed 1 rad/s gives 2 rad/s².
      mover.Acceleration = mover.MaxSpeed * 2;
    }//RefreshMovementSpeed

    //D* Activate.
    public override void Activate() {
      base.Activate();
      // The body and fixture are built on the first Activate and reused after that, so their
      // categories and handler are set only once.
      if (Body == null) {
        Body = new Body(Stage.Physics);
        Body.BodyType = BodyType.Dynamic;
        mainFixture = FixtureFactory.AttachCircle(BodyRadius, 1f, Body);
        mainFixture.CollisionCategories = (Category)PlayerCategories[PlayerIndex];
        // Only loot is collided with. HandleCollision returns false for loot, which in Farseer
        // disables the contact, so loot is collected without pushing the bear.
        mainFixture.CollidesWith = (Category)PhysicsObjectCollision.BallLoot;
        mainFixture.OnCollision = cachedHandleCollision;
      }//if Body == null
      Body.Rotation = armRotation;
      Body.Enabled = true;
      Stage.UpdateEachFrame.Add(this);
    }//Activate
    
    //D* Deactivate.
    public override void Deactivate() {
      base.Deactivate();
      // Assumes Activate has already run, since Body is null before that.
      Body.Enabled = false;
      Stage.UpdateEachFrame.Remove(this);
    }//Deactivate
    
    //D* Move gradually towards the designated location, using pre-existing velocity and speeding in that direction if possible.
    //D* Will overwrite ongoing movements. Will stop accelerating in the isMoving direction if something hits us.
    //A* The angle to move to.
    public void MoveTo(float angle) {
      mover.MoveTo(angle);
    }//MoveTo
    
    //D* Will stop future movement orders from being followed. Does not change current speed.
    public void CancelMovement() {
      mover.CancelMovement();
    }//StopMovement
    
    //D* Stops any movement, cancelling any ongoing movement orders and resting on the spot.
    public void StopMovement() {
      mover.StopMovement();
    }//StopMovement
    
    //D* True if we're even thinking about moving.
    public bool IsMoving() {
      return mover.IsMoving();
    }//IsMoving
    
    //D* Teleport instantly to the specified location. No player input on the way.
    //D* Stops movement.
    public void WarpTo(float angle) {
      mover.WarpTo(angle);
      SynchronizePosition();
    }//WarpTo
    
    //D* Handle collision.
    public bool HandleCollision(Fixture thisFixture, Fixture otherFixture, FarseerPhysics.Dynamics.Contacts.Contact contact) {
      BallLoot loot = otherFixture.Body.UserData as BallLoot;
      if (loot != null) {
        Scene.LootManager.LootTouched(PlayerIndex, loot);
        // The sound is deferred to Update, so several loot touches in one step play it once.
        playLootSFX = true;
      }
      return loot == null;
    }//HandleCollision

    private void SynchronizePosition() {
      // Maps the angle to a point on the circle of radius WorldBoundsRadius around the world
      // center.
      WorldPosition = DalvariaMath.RotationVectorAround(mover.Position, PuzzleStage.WorldBoundsRadius, PuzzleStage.WorldCenter);
    }//SynchronizePosition
    
    //D* Update stuffs. This call implements IUpdateEachFrame.
    public void Update(GameTime gameTime) {
      PlayerInfo pinfo = Scene.Players[PlayerIndex];
      if (pinfo.StatsChange) {
        RefreshMovementSpeed();
        // Armor is only re-evaluated when stats change. Gaining it starts a full period, so the
        // first touch-destroy comes ArmorPeriod (0.5 s) later.
        bool shouldBeArmored = pinfo.HasSpecial(BefuddledBearsSettings.SettingsAuraSpecial.TouchDestroy);
        if (shouldBeArmored != armorActive) {
          armorActive = shouldBeArmored;
          if (armorActive)
            armorRemaining = ArmorPeriod;
        }
      }//if statschange
      
      // Aim and marker visibility update even while the stage is frozen. Only movement and armor
      // stop.
      AimVisible = (!pinfo.Frozen && pinfo.ActiveItemAiming && pinfo.TargetAngleValid);
      MarkerVisible = (!pinfo.Frozen && pinfo.AimingAt != null && (pinfo.ActiveItemMarker || Scene.Players.AlwaysShowAimingMarkers));

      if (!Stage.Frozen) {
        if (armorActive) {
          armorRemaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
          if (armorRemaining <= 0) {
            // The period is added rather than reset, so leftover time carries over and the 0.5 s
            // rhythm holds with uneven frames.
            armorRemaining += ArmorPeriod;
            Scene.Players.DoTouchDestroy(PlayerIndex);
          }//if time to destroy
        }//if armored

        if (IsMoving()) {
          mover.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
          Scene.RecordsKeeper.Players[PlayerIndex].Mileage += mover.LastMovement;
          // Example: moving 0.1 rad clockwise (direction 1) turns the face by -0.8 rad.
          bodyRotation += MoveRotMult * mover.LastMovement * mover.LastDirection;
          SynchronizePosition();
        }
        // This idle spin runs every update, is not scaled by elapsed time, and follows the last
        // direction moved.
        bodyRotation += IdleRot * mover.LastDirection;
        // One step of 2π brings the angle back into [-π, π).
        if (bodyRotation < -MathHelper.Pi)
          bodyRotation += MathHelper.TwoPi;
        else if (bodyRotation >= MathHelper.Pi)
          bodyRotation -= MathHelper.TwoPi;
      }//if !Stage.Frozen

      // The sound plays even when the stage is frozen, so loot collected on the last step is still
      // heard.
      if (playLootSFX) {
        Scene.SFXBank.Play(PuzzleStage.SFX_GetLoot, 1f, .25f);
        playLootSFX = false;
      }//if playLootSFX
    }//Update
  }//class PlayerBody

  //C* One player's continuous circle movement.
  class MovementCircle {
    /// <summary>
    /// position stays in (-π, π], speed is a non-negative magnitude, and both directions are -1, 0
    /// or 1.
    /// </summary>
    private float position;
    private float closing;
    private float speed;
    private int velocityDir;
    private int closingDir;

    //D* The max continuous speed. In radians per second.
    public float MaxSpeed = 1;
    //D* The acceleration and decceleration. In radians per second squared.
    public float Acceleration = 1;

    //D* Ctor.
    public MovementCircle() {
      LastMovement = 0;
      // Starts at 1, so the idle spin has a direction before any movement.
      LastDirection = 1;
    }//ctor

    //D* The rotation, in radians, around the wall.
    public float Position { get { return position; } }
    //D* displacement, in radians.
    public float LastMovement { get; private set; }
    //D* -1 if ccw or 1 if cw.
    public int LastDirection { get; private set; }

    //D* True if we're even thinking about moving.
    public bool IsMoving() {
      return velocityDir != 0 || closingDir != 0;
    }//IsMoving

    //D* Move gradually towards the designated angle, using pre-existing velocity and speeding in that direction if possible.
    //D* Will overwrite ongoing movements. Will stop accelerating in the isMoving direction if something hits us.
    //A* The angle to move to.
    public void MoveTo(float posNew) {
      float posNewWr = MathHelper.WrapAngle(posNew);
      // Wrapping the difference picks the shorter way round. Example: from 3.0 to -3.0 the raw
      // difference -6.0 wraps to about +0.28, so the move is clockwise.
      float distanceNew = MathHelper.WrapAngle(posNewWr - position);
      closing = (distanceNew >= 0 ? distanceNew : -distanceNew);
      // A sign of 0 means the target is already reached, so no order is kept.
      closingDir = Math.Sign(distanceNew);
    }//MoveTo

    //D* Will stop future movement orders from being followed. Does not change current speed.
    public void CancelMovement() {
      closingDir = 0;
      closing = 0;
    }//StopMovement

    //D* Stops any movement, cancelling any ongoing movement orders and resting on the spot.
    public void StopMovement() {
      CancelMovement();
      velocityDir = 0;
      speed = 0;
    }//StopMovement

    //D* Teleport instantly to the specified location. No player input on the way.
    //D* Stops any movement order.
    public void WarpTo(float posNew) {
      StopMovement();
      position = MathHelper.WrapAngle(posNew);
    }//WarpTo

    //D* This should be called every update.
    //A* The delta time, in seconds.
    public void Update(float dt) {
      //- Unstick ourselves if we're moving but didn't have a direction.
      if (closingDir != 0 && velocityDir == 0)
        velocityDir = closingDir;
      
      //- Adjust acclerativeness per isMoving and whatever.
      if (closingDir == velocityDir) {
        speed += Acceleration * dt;
        if (speed > MaxSpeed) speed = MaxSpeed;
      } else if (velocityDir != 0) {
        speed -= Acceleration * dt;
        if (speed < 0) {
          velocityDir = 0;
          speed = 0;
        }//if 0
      }//decceleration
      
      //- Move if we should.
      if (speed > 0) {
        // Example: speed 2 rad/s with dt 0.016 moves 0.032 rad.
        float distance = speed * dt;
        float angDist = distance * velocityDir;
        position += angDist;
        
        //- Wrap around.
        if (position > MathHelper.Pi)
          position -= MathHelper.TwoPi;
        else if (position <= -MathHelper.Pi)
          position += MathHelper.TwoPi;
        
        //- Remember the current position of this guy.
        LastMovement = distance;
        LastDirection = velocityDir;
        
        //- We might be done moving somehow.
        if (closing > 0) {
          // The order ends when the remaining distance drops to zero or below. The mover then
          // decelerates and coasts past the target by speed²/(2·Acceleration); at MaxSpeed 1 that
          // is 0.25 rad.
          closing -= distance;
          if (closing <= 0)
            closingDir = 0;
        }//if still closing
      }//if speed > 0
    }//Update
  }//class MovementCircle
}//namespace
