/*
 * Coroutine bodies for PlayerManager, each a generator class whose nested enumerator keeps its
 * locals as fields and resumes from the integer _state on each MoveNext call. Each enumerator
 * yields a WaitForSeconds, a started Coroutine or a default value, and its MoveNext switch jumps
 * back to the step that value belongs to. The favourite-throw routine takes an item out of the
 * inventory, arms it if it is an explosive, then launches it with an impulse and a random spin.
 * The equip routines wait on the shared PlayerManager flags isEquippingItem and
 * isInventoryingObject, then run an orient coroutine that glides the item to a placement chosen by
 * name, and finally queue helmet hints. The helmet hint and target-assist hint routines coordinate
 * through lastHoldHelmetId, isHoldingHelmetInstructions and isShowingSoftLockInstructions on
 * PlayerManager.
 */
using System.Text;
using Rewired;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

public partial class PlayerManager :  MonoBehaviour
{
	[System.Serializable]
	internal sealed class FavThrowableGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal PlayerManager self;
		
		public FavThrowableGenerator( PlayerManager self_ )
		{
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new PlayerManager.FavThrowableGenerator.FavThrowableEnumerator( self );
		}
		
		[System.Serializable]
		internal sealed class FavThrowableEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			internal string favName;
			
			internal InventoryItem item;
			
			internal Cullee cullee;
			
			internal Rigidbody itemRigidbody;
			
			/// <summary>
			/// +1 spawns the item to the camera's right, -1 to its left.
			/// </summary>
			internal float sideOffset;
			
			internal RigidbodyAudio rigidbodyAudio;
			
			/// <summary>
			/// Lies between 0.5 and 1.1 and scales both the launch impulse and the torque.
			/// </summary>
			internal float weightModifier;
			
			internal float throwPower;
			
			internal Vector3 throwForce;
			
			internal bool throwWithTorque;
			
			internal float torqueAmount;
			
			internal HealthModification emptyModification;
			
			internal HealthModification staminaModification;
			
			internal ConsoleText missingItemText;
			
			internal ConsoleText noFavouriteText;
			
			internal PlayerManager self;
			
			public FavThrowableEnumerator( PlayerManager self_ )
			{
				self = self_;
			}
			
			/// <summary>
			/// Each Yield(n, value) call names the state the next MoveNext resumes in and the value
			/// handed back to the caller; returning false ends the sequence.
			/// </summary>
			public override bool MoveNext()
			{
				switch ( _state )
				{
					// Finished: any later call keeps reporting the end.
					case 1:
					{
						return false;
					}
					// Every activation branch resumes here and then waits the same 0.2 s as a
					// non-activating item before the throw.
					case 2:
					case 3:
					case 4:
					case 5:
					{
						return Yield(6, new WaitForSeconds( 0.2f ));
					}
					// Reached only after the 0.2 s wait, whichever path armed the item or skipped
					// arming.
					case 6:
					{
						return ThrowItem();
					}
					// The three endings: after the post-throw pause (7), or after either console
					// message (8, 9).
					case 7:
					case 8:
					case 9:
					{
						return Finish();
					}
				}
				// Set for the whole run and cleared only in Finish, so other code can tell a
				// favourite throw is in progress.
				self.isHandlingFavThrowable = true;
				favName = self.playerInventory.GetFavThrowableName();
				Debug.Log( RuntimeServices.op_Addition( "PlayerManager: found player throwable fav ", favName ) );
				// A null or empty name means no favourite is set, which leads to the 'no
				// favourite' message below.
				if ( !string.IsNullOrEmpty(favName) )
				{
					item = self.playerInventory.FindSimilarItemByMenuName( favName );
					// Unity's object-to-bool test is false for a null or destroyed object, and
					// either case sends the missing-item message.
					if ( item )
					{
						// Nothing is thrown unless the item was actually removed from the
						// inventory; a failed removal ends without a message.
						if ( self.playerInventory.RemoveItem( item ) )
						{
							cullee = item.GetCullee();
							// Assumes the cullee has at least one rigidbody; the first one
							// receives the throw forces.
							itemRigidbody = cullee.GetRigidbodies()[0];
							// Dynamic, gravity on, no drag and at rest, so the impulse below alone
							// sets the launch velocity.
							itemRigidbody.isKinematic = false;
							itemRigidbody.useGravity = true;
							itemRigidbody.drag = 0f;
							itemRigidbody.velocity = Vector3.zero;
							sideOffset = 1f;
							// Only a held examine object can flip the side. With none held, the
							// item spawns on the right.
							if ( self.HasExamineObject() )
							{
								if ( ( self.GetExamineObject().IsItemTool() && self.GetExamineObject().GetItemTool().IsMeleeWeapon() ) ){
									sideOffset = -1f;
								}
							}
							// Spawns the item 1.25 units above the camera and one unit to the
							// side. It goes to the left when a melee tool is held so it clears
							// that tool.
							item.GetTransform().position = ( self._cameraTransform.position + ( ( self._cameraTransform.up * 1.25f ) + ( self._cameraTransform.right * sideOffset ) ) );
							// Enabled only after it has been moved, so it first appears at the
							// spawn point.
							item.GetTransform().gameObject.SetActive( true );
							// The checks run in a fixed order: NXT explosive, EMP bomb, sonic
							// grenade, smoke grenade. The first component found decides the
							// branch, and an item that is already activated skips its
							// TryWeaponActivate wait. States 2 to 5 record which branch waited.
							if ( item.GetNXTExplosive() )
							{
								if ( !(item.GetNXTExplosive().IsPlayerActivated()) )
								{
									return Yield(2, self.StartCoroutine( item.TryWeaponActivate() ));
								}
							}
							else 
							{
								if ( item.GetEMPBomb() )
								{
									if ( !(item.GetEMPBomb().IsActivated()) )
									{
										return Yield(3, self.StartCoroutine( item.TryWeaponActivate() ));
									}
								}
								else 
								{
									if ( item.GetSonicGrenade() )
									{
										// The sonic grenade's orb is released whether or not the
										// grenade still needs activating.
										item.GetSonicGrenade().GetFloatingOrb().Released();
										if ( !(item.GetSonicGrenade().IsActivated()) )
										{
											return Yield(4, self.StartCoroutine( item.TryWeaponActivate() ));
										}
									}
									else 
									{
										if ( item.GetSmokeGrenade() )
										{
											if ( !(item.GetSmokeGrenade().IsPlayerActivated()) )
											{
												return Yield(5, self.StartCoroutine( item.TryWeaponActivate() ));
											}
										}
									}
								}
							}
							// Items with none of these components, or whose component is already
							// activated, start the 0.2 s wait here directly.
							return Yield(6, new WaitForSeconds( 0.2f ));
						}
						else 
						{
							return Finish();
						}
					}
					else 
					{
						// Names the missing favourite and shows it for 4 s in the left helmet
						// console. The sequence resumes in state 8 only after that coroutine ends.
						missingItemText = new ConsoleText( RuntimeServices.op_Addition( RuntimeServices.op_Addition( "You don't have any ", favName ), " items in your inventory to throw" ), "player_manager_fav_item", ConsoleTextSound.None );
						return Yield(8, self.StartCoroutine( self.playerHelmet.SetLeftConsoleText( missingItemText, 4f ) ));
					}
				}
				else 
				{
					// Same 4 s console path. State 9 ends the run once the message coroutine
					// finishes.
					noFavouriteText = new ConsoleText( "You don't have any favorite throwable items set in your inventory", "player_manager_fav_item_set", ConsoleTextSound.None );
					return Yield(9, self.StartCoroutine( self.playerHelmet.SetLeftConsoleText( noFavouriteText, 4f ) ));
				}
			}
			
			/// <summary>
			/// Runs after the 0.2 s delay. It builds the impulse from camera direction, power and
			/// weight, lets the item's RigidbodyAudio adjust it and add spin, then charges stamina
			/// and starts the 0.5 s pause.
			/// </summary>
			private bool ThrowItem()
			{
				rigidbodyAudio = item.GetRigidbodyAudio();
				// Heavier items fly slower. Weight 2 gives 1.5 - 0.3 = 1.2, clamped to 1.1; weight
				// 6 gives 0.6; weight 10 or more clamps to 0.5.
				weightModifier = Mathf.Clamp( ( 1.5f - ( item.GetWeight() * 0.15f ) ), 0.5f, 1.1f );
				throwPower = ( self.ThrowPowerModifier * 2.5f );
				// The right vector is mixed into forward before scaling, so horizontal adjustment
				// is scaled by power and weight too. Example: ThrowPowerModifier 4 gives power 10,
				// times weight factor 0.6 gives a length of about 6 per unit of direction.
				throwForce = ( ( self._cameraTransform.forward + ( self._cameraTransform.right * self.ThrowHorizontalAdjustmentForce ) ) * throwPower ) * weightModifier;
				throwWithTorque = true;
				// Without a RigidbodyAudio, or with one not marked Throwable, the force keeps its
				// base value and torque stays on.
				if ( rigidbodyAudio )
				{
					if ( rigidbodyAudio.Throwable )
					{
						rigidbodyAudio.PrepareThrow();
						// For example, a ThrowForceModifier of 0.5 halves the impulse before the
						// later ThrowForcePowerModifier scaling.
						throwForce *= rigidbodyAudio.ThrowForceModifier;
						if ( !(rigidbodyAudio.ThrowWithTorque) )
						{
							throwWithTorque = false;
						}
					}
				}
				if ( rigidbodyAudio )
				{
					// Restores the item's default layer, since it was taken from the inventory and
					// must collide with the world again.
					self.RestoreLayerRecursively( rigidbodyAudio.GetTransform(), rigidbodyAudio.GetDefaultLayer() );
				}
				Debug.Log( RuntimeServices.op_Addition( RuntimeServices.op_Addition( RuntimeServices.op_Addition( RuntimeServices.op_Addition( RuntimeServices.op_Addition( "PlayerManager: throwing ", favName ), " with force " ), throwForce ), " at position " ), item.GetTransform().position ) );
				// ThrowForceAngleModifier is added after scaling, so it is a fixed offset that
				// does not grow with power or weight.
				itemRigidbody.AddForce( ( throwForce * self.ThrowForcePowerModifier ) + self.ThrowForceAngleModifier, ForceMode.Impulse );
				if ( throwWithTorque )
				{
					torqueAmount = 0f;
					// Picks a torque sign, then a magnitude between 0.3 and 1. The dead zone
					// around zero makes every throw visibly spin.
					if ( UnityEngine.Random.value > 0.5f )
					{
						torqueAmount = UnityEngine.Random.Range( -0.3f, -1f );
					}
					else 
					{
						torqueAmount = UnityEngine.Random.Range( 0.3f, 1f );
					}
					// Spins about either the camera's right axis (end over end) or its up axis
					// (flat spin), chosen evenly.
					if ( UnityEngine.Random.value > 0.5f )
					{
						// Torque uses the same weight factor as the force, so heavy items spin
						// less. A magnitude of 0.8 with weight factor 0.5 gives 0.4 before
						// TorqueThrowModifier is applied.
						itemRigidbody.AddTorque( ( ( self._cameraTransform.right * torqueAmount ) * weightModifier ) * self.TorqueThrowModifier, ForceMode.Impulse );
					}
					else 
					{
						itemRigidbody.AddTorque( ( ( self._cameraTransform.up * torqueAmount ) * weightModifier ) * self.TorqueThrowModifier, ForceMode.Impulse );
					}
				}
				// The breath coroutine and the arm-throw sound start only for throwables.
				if ( rigidbodyAudio )
				{
					if ( rigidbodyAudio.Throwable )
					{
						self.StartCoroutine( self.HandleThrowBreath() );
						self.playerAudio.PlayArmThrow();
					}
				}
				emptyModification = default(HealthModification);
				staminaModification = emptyModification;
				// Each favourite throw costs 3 stamina. All other fields keep their default
				// values.
				staminaModification.stamina = -3f;
				self.playerAttributes.ApplyHealthModification( staminaModification, true );
				if ( rigidbodyAudio )
				{
					rigidbodyAudio.HandleThrow( false );
				}
				self.HandleFavThrowCounter( 2f );
				// 0.5 s pause after the throw before the busy flag is cleared.
				return Yield(7, new WaitForSeconds( 0.5f ));
			}
			
			/// <summary>
			/// Common end for every path. It clears the busy flag and parks the enumerator in state
			/// 1, so further MoveNext calls return false.
			/// </summary>
			private bool Finish()
			{
				self.isHandlingFavThrowable = false;
				YieldDefault(1);
				return false;
			}
		}
	}
	
	[System.Serializable]
	internal sealed class EquipItemShooterGenerator : Boo.Lang.GenericGenerator<Coroutine>
	{
		internal InventoryItem inventoryItem;
		
		internal PlayerManager self;
		
		public EquipItemShooterGenerator( InventoryItem inventoryItem, PlayerManager self_ )
		{
			this.inventoryItem = inventoryItem;
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator()
		{
			return new PlayerManager.EquipItemShooterGenerator.EquipItemShooterEnumerator( inventoryItem, self );
		}
		
		[System.Serializable]
		internal sealed class EquipItemShooterEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
		{
			internal StringBuilder instructions;
			
			internal InventoryItem item;
			
			internal PlayerManager self;
			
			public EquipItemShooterEnumerator( InventoryItem inventoryItem, PlayerManager self_ )
			{
				item = inventoryItem;
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 3:
					{
						return EquipWhenReady();
					}
					// Runs once the orient coroutine has placed the shooter. It enables the
					// shooter, stores its GUID under 'item_shooter_equipped' in player data, and
					// hides the UI and examine camera before the shared finish.
					case 4:
					{
						self.EnableItemShooter( self.examineObject );
						self.gameDataManager.SetPlayerData( "item_shooter_equipped", item.GetGUID() );
						if ( self.playerUI.IsShowing() )
						{
							self.playerUI.Hide();
						}
						self.HideExamineCamera();
						return Finish();
					}
				}
				// One equip at a time: state 2 re-enters the start and re-checks this flag each
				// frame.
				if ( self.isEquippingItem )
				{
					return YieldDefault(2);
				}
				return EquipWhenReady();
			}
			
			/// <summary>
			/// Marks an equip as in progress and enables the item. If the inventory has space, it
			/// makes sure an examine object exists and the item is in the inventory, then starts
			/// the orient coroutine.
			/// </summary>
			private bool EquipWhenReady()
			{
				// State 3 comes back here each frame until inventorying ends.
				if ( self.isInventoryingObject )
				{
					return YieldDefault(3);
				}
				self.ResetLastHeldExamineObject();
				self.isEquippingItem = true;
				item.GetTransform().gameObject.SetActive( true );
				// Without inventory space, nothing is oriented or added, but Finish still runs and
				// shows hints.
				if ( self.playerInventory.HasSpace( item ) )
				{
					// An examine object that is already set is reused. Otherwise one is looked up
					// from the item's transform with the Equip action.
					if ( self.examineObject == null )
					{
						self.FindExamineObject( item.GetTransform(), UIAction.Equip );
					}
					// The Contains check keeps an item that is already in the inventory from being
					// added a second time.
					if ( !(self.playerInventory.Contains( item )) )
					{
						self.playerInventory.AddItem( item );
					}
					return Yield(4, self.StartCoroutine( self.OrientItemShooter( self.examineObject ) ));
				}
				return Finish();
			}
			
			/// <summary>
			/// Builds the hint text: the description of input type 9 wrapped in a 125% size tag,
			/// followed by the action label. For a description D the text reads
			/// '&lt;size=125%&gt;D&lt;/size&gt; Use Equipped Item'.
			/// </summary>
			private bool Finish()
			{
				instructions = new StringBuilder();
				instructions.Append( "<size=125%>" );
				instructions.Append( InputHandler.GetInputTypeDescription( 9 ).ToString() );
				instructions.Append( "</size>" );
				// Hacking tools get their own label; every other item gets the generic use label.
				if ( item.IsHackingTool() )
				{
					instructions.Append( " Hack Pin Entry" );
				}
				else 
				{
					instructions.Append( " Use Equipped Item" );
				}
				// Held for 5 s under hint id 10. ShowHelmetInstructions drops a request whose id
				// is already held.
				self.StartCoroutine( self.ShowHelmetInstructions( instructions.ToString(), 5f, 10 ) );
				self.SetWorldCollider( item );
				// The target-assist hint is shown only once per save. The persisted flag is set
				// right away, so an interrupted hint is not repeated.
				if ( !(self.gameDataManager.HasPlayerDataValue( "showed_soft_lock_instructions" )) )
				{
					if ( !(self.isShowingSoftLockInstructions) )
					{
						self.StartCoroutine( self.ShowSoftLockInstructions() );
						self.gameDataManager.SetPlayerData( "showed_soft_lock_instructions", true );
					}
				}
				self.playerUI.UpdateReloadText();
				// Cleared last, after the hints are queued, so a waiting equip cannot start
				// mid-finish.
				self.isEquippingItem = false;
				YieldDefault(1);
				return false;
			}
		}
	}
	
	[System.Serializable]
	internal sealed class ShowHelmetInstructionsGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal string instruction;
		
		internal float duration;
		
		internal int id;
		
		internal PlayerManager self;
		
		public ShowHelmetInstructionsGenerator( string instruction, float duration, int id, PlayerManager self_ )
		{
			this.instruction = instruction;
			this.duration = duration;
			this.id = id;
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new PlayerManager.ShowHelmetInstructionsGenerator.ShowHelmetInstructionsEnumerator( instruction, duration, id, self );
		}
		
		[System.Serializable]
		internal sealed class ShowHelmetInstructionsEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal string instruction;
			
			internal float duration;
			
			internal int id;
			
			internal PlayerManager self;
			
			public ShowHelmetInstructionsEnumerator( string instruction, float duration, int id, PlayerManager self_ )
			{
				this.instruction = instruction;
				this.duration = duration;
				this.id = id;
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 2:
					{
						return HoldWhenFree();
					}
					// Runs after duration seconds. It releases the text and resets both shared
					// hold fields.
					case 3:
					{
						self.playerHelmet.ReleaseHelmetInstructions();
						// Clears the id only after release, so the same hint can be shown again
						// later.
						self.lastHoldHelmetId = -1;
						self.isHoldingHelmetInstructions = false;
						YieldDefault(1);
						return false;
					}
				}
				// Ids are positive. -1 means none is held, so a repeat of the id already held is
				// dropped instead of queued.
				if ( self.lastHoldHelmetId > 0 )
				{
					if ( self.lastHoldHelmetId == id )
					{
						return false;
					}
				}
				return HoldWhenFree();
			}
			
			private bool HoldWhenFree()
			{
				// Waits frame by frame until the current hold is released.
				if ( self.isHoldingHelmetInstructions )
				{
					return YieldDefault(2);
				}
				// Recorded as the hold starts, so for the whole display time a second request with
				// this id is dropped.
				self.lastHoldHelmetId = id;
				self.playerHelmet.HoldHelmetInstructions( instruction );
				// Waits duration seconds (5 for the equip hints) before state 3 releases the text.
				return Yield(3, new WaitForSeconds( duration ));
			}
		}
	}
	
	[System.Serializable]
	internal sealed class ShowSoftLockInstructionsGenerator : Boo.Lang.GenericGenerator<Coroutine>
	{
		internal PlayerManager self;
		
		public ShowSoftLockInstructionsGenerator( PlayerManager self_ )
		{
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator()
		{
			return new PlayerManager.ShowSoftLockInstructionsGenerator.ShowSoftLockInstructionsEnumerator( self );
		}
		
		[System.Serializable]
		internal sealed class ShowSoftLockInstructionsEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
		{
			internal ConsoleText instructionText;
			
			internal PlayerManager self;
			
			public ShowSoftLockInstructionsEnumerator( PlayerManager self_ )
			{
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 2:
					{
						self.isShowingSoftLockInstructions = false;
						YieldDefault(1);
						return false;
					}
				}
				// Guards against a second copy starting while this one runs. Cleared when the
				// console text coroutine ends.
				self.isShowingSoftLockInstructions = true;
				instructionText = null;
				// Keyboard players see the description of input type 12, other controller types
				// the one for type 29. The rest of the message is the same.
				if ( InputHandler.GetControllerType() == ControllerType.Keyboard )
				{
					instructionText = new ConsoleText( RuntimeServices.op_Addition( RuntimeServices.op_Addition( "When in combat, hold ", InputHandler.GetInputTypeDescription(12) ), " to engage target assist" ), "player_manager_soft_lock_instruction", ConsoleTextSound.None );
				}
				else 
				{
					instructionText = new ConsoleText( RuntimeServices.op_Addition( RuntimeServices.op_Addition( "When in combat, hold ", InputHandler.GetInputTypeDescription(29) ), " to engage target assist" ), "player_manager_soft_lock_instruction", ConsoleTextSound.None );
				}
				// Shown for 6 s in the left helmet console, and the guard flag stays set for that
				// whole time.
				return Yield(2, self.StartCoroutine( self.playerHelmet.SetLeftConsoleText( instructionText, 6f ) ));
			}
		}
	}
	
	[System.Serializable]
	internal sealed class EquipItemToolGenerator : Boo.Lang.GenericGenerator<Coroutine>
	{
		internal InventoryItem inventoryItem;
		
		internal PlayerManager self;
		
		public EquipItemToolGenerator( InventoryItem inventoryItem, PlayerManager self_ )
		{
			this.inventoryItem = inventoryItem;
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator()
		{
			return new PlayerManager.EquipItemToolGenerator.EquipItemToolEnumerator( inventoryItem, self );
		}
		
		[System.Serializable]
		internal sealed class EquipItemToolEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
		{
			internal StringBuilder instructions;
			
			internal InventoryItem item;
			
			internal PlayerManager self;
			
			public EquipItemToolEnumerator( InventoryItem inventoryItem, PlayerManager self_ )
			{
				item = inventoryItem;
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 3:
					{
						return EquipWhenReady();
					}
					case 4:
					{
						self.EnableItemTool( self.examineObject );
						self.gameDataManager.SetPlayerData( "item_tool_equipped", item.GetGUID() );
						if ( self.playerUI.IsShowing() )
						{
							self.playerUI.Hide();
						}
						self.HideExamineCamera();
						return Finish();
					}
				}
				// Shares isEquippingItem with the shooter equip, so a tool equip waits for a
				// shooter equip and the other way round.
				if ( self.isEquippingItem )
				{
					return YieldDefault(2);
				}
				return EquipWhenReady();
			}
			
			private bool EquipWhenReady()
			{
				// Waits frame by frame in state 3 while inventorying is in progress.
				if ( self.isInventoryingObject )
				{
					return YieldDefault(3);
				}
				self.ResetLastHeldExamineObject();
				self.isEquippingItem = true;
				item.GetTransform().gameObject.SetActive( true );
				// Without space, orienting is skipped and the routine goes straight to the hints,
				// where isEquippingItem is cleared.
				if ( self.playerInventory.HasSpace( item ) )
				{
					if ( self.examineObject == null )
					{
						// Looked up with the Hold action, where the shooter path uses Equip.
						self.FindExamineObject( item.GetTransform(), UIAction.Hold );
					}
					if ( !(self.playerInventory.Contains( item )) )
					{
						self.playerInventory.AddItem( item );
					}
					// State 4 resumes after OrientItemTool completes.
					return Yield(4, self.StartCoroutine( self.OrientItemTool( self.examineObject ) ));
				}
				return Finish();
			}
			
			private bool Finish()
			{
				instructions = new StringBuilder();
				instructions.Append( "<size=125%>" );
				instructions.Append( InputHandler.GetInputTypeDescription( 9 ).ToString() );
				instructions.Append( "</size>" );
				if ( item.IsHackingTool() )
				{
					instructions.Append( " Hack Pin Entry" );
				}
				else 
				{
					instructions.Append( " Use Equipped Item" );
				}
				// Hint id 30 differs from the shooter's 10, so a tool hint is not dropped as a
				// repeat of a held shooter hint.
				self.StartCoroutine( self.ShowHelmetInstructions( instructions.ToString(), 5f, 30 ) );
				self.SetWorldCollider( item );
				// Same once-per-save target-assist hint as the shooter path; whichever equip
				// finishes first shows it.
				if ( !(self.gameDataManager.HasPlayerDataValue( "showed_soft_lock_instructions" )) )
				{
					if ( !(self.isShowingSoftLockInstructions) )
					{
						self.StartCoroutine( self.ShowSoftLockInstructions() );
						self.gameDataManager.SetPlayerData( "showed_soft_lock_instructions", true );
					}
				}
				self.playerUI.UpdateReloadText();
				// Cleared after the hints are queued, as in the shooter path.
				self.isEquippingItem = false;
				YieldDefault(1);
				return false;
			}
		}
	}
	
	[System.Serializable]
	internal sealed class OrientItemShooterGenerator : Boo.Lang.GenericGenerator<object>
	{
		internal ExamineObject examineObject;
		
		internal PlayerManager self;
		
		public OrientItemShooterGenerator( ExamineObject eo, PlayerManager self_ )
		{
			examineObject = eo;
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new PlayerManager.OrientItemShooterGenerator.OrientItemShooterEnumerator( examineObject, self );
		}
		
		[System.Serializable]
		internal sealed class OrientItemShooterEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal Transform itemTransform;
			
			internal ItemShooter itemShooter;
			
			internal Rigidbody itemRigidbody;
			
			internal InventoryItem inventoryItem;
			
			internal Renderer itemRenderer;
			
			internal float duration;
			
			internal float startTime;
			
			internal float elapsed;
			
			internal float progress;
			
			internal string itemName;
			
			internal Transform placement;
			
			internal Vector3 startPosition;
			
			internal Vector3 targetPosition;
			
			internal Quaternion startRotation;
			
			internal Quaternion targetRotation;
			
			internal ExamineObject examineObject;
			
			internal PlayerManager self;
			
			public OrientItemShooterEnumerator( ExamineObject eo, PlayerManager self_ )
			{
				examineObject = eo;
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 2:
					{
						return Animate();
					}
				}
				// Stays true until the final pose has been recorded in Animate.
				self.isOrientingItem = true;
				self.playerImageEffects.HandleOrientExamineObject();
				itemTransform = examineObject.GetTransform();
				itemShooter = examineObject.GetItemShooter();
				itemRigidbody = examineObject.GetRigidbody();
				inventoryItem = examineObject.GetInventoryItem();
				itemRenderer = examineObject.GetRenderer();
				// Marked not oriented until Animate finishes.
				self.examineObject.SetOriented( false );
				// Made kinematic before reparenting and moving, so physics cannot fight the
				// scripted motion.
				itemRigidbody.isKinematic = true;
				// Reparented before the start pose is read, so startPosition and startRotation are
				// in the new parent's local space.
				self.playerInventory.SetInventoryItemParent( inventoryItem );
				self.headbobber.HandleOrientItem();
				duration = self.PickObjEquippedDuration;
				// elapsed starts at zero, so the first Animate call enters the motion branch
				// whenever duration is positive. With a duration of zero or less, the item is left
				// in its start pose and finished at once.
				startTime = Time.time;
				elapsed = Time.time - startTime;
				progress = 0f;
				itemName = itemTransform.name;
				placement = null;
				// Prefix matching on the transform name picks the placement, enables that item's
				// collider and sets the raycast reach: 3 for mining devices, 2.5 for fire
				// extinguishers, 1.25 for defibrillators.
				if ( itemName.StartsWith( "MiningDevice" ) )
				{
					placement = self.MiningDevicePlacement;
					self.miningDeviceCollider.enabled = true;
					self.itemRaycastForwardDistanceModifier = 3f;
				}
				else 
				{
					if ( itemName.StartsWith( "FireExtinguisher" ) )
					{
						placement = self.FireExtinguisherPlacement;
						self.fireExtinguisherCollider.enabled = true;
						self.itemRaycastForwardDistanceModifier = 2.5f;
					}
					else 
					{
						if ( itemName.StartsWith( "Defibrillator" ) )
						{
							placement = self.DefibrillatorPlacement;
							self.defibrillatorCollider.enabled = true;
							self.itemRaycastForwardDistanceModifier = 1.25f;
						}
					}
				}
				startPosition = itemTransform.localPosition;
				// placement stays null when the name matches none of the prefixes above, so this
				// line needs one of those names to be matched.
				targetPosition = placement.localPosition;
				startRotation = itemTransform.localRotation;
				targetRotation = placement.localRotation;
				return Animate();
			}
			
			/// <summary>
			/// Each call moves the item one frame along the eased path from its start pose to the
			/// placement. Once elapsed reaches duration, it records the equipped pose and ends the
			/// sequence.
			/// </summary>
			private bool Animate()
			{
				// elapsed is clamped by nothing, so on the last frame progress can exceed 1. Lerp
				// clamps its t, so the item settles exactly on the placement before the hold pose
				// is recorded below.
				if ( elapsed < duration )
				{
					elapsed = Time.time - startTime;
					progress = elapsed / duration;
					// Quintic smoothstep 6t^5 - 15t^4 + 10t^3: maps 0 to 0 and 1 to 1 with zero
					// velocity and acceleration at both ends, so the shooter eases in and out. At
					// t = 0.5 it gives 0.5; at t = 0.25 about 0.104.
					progress = progress * progress * progress * ( progress * ( 6f * progress - 15f ) + 10f );
					itemTransform.localRotation = Quaternion.Lerp( startRotation, targetRotation, progress );
					itemTransform.localPosition = Vector3.Lerp( startPosition, targetPosition, progress );
					return YieldDefault(2);
				}
				// The pose actually reached is stored as the equipped pose, not the placement
				// values.
				self.examineObjectHoldLocalPosition = itemTransform.localPosition;
				itemShooter.SetEquippedLocalPosition( self.examineObjectHoldLocalPosition );
				itemShooter.SetEquippedLocalRotation( itemTransform.localRotation );
				itemRenderer.castShadows = false;
				examineObject.SetOriented( true );
				if ( self.playerUI.IsShowing() )
				{
					self.playerUI.Hide();
				}
				// Moves the item's cullee to the Player low-pass filter layer once the item is
				// held.
				self.audioManager.MoveToLowPassFilterLayer( examineObject.GetCullee(), LowPassFilterLayer.Player );
				// Cleared last, after the pose and UI are settled.
				self.isOrientingItem = false;
				YieldDefault(1);
				return false;
			}
		}
	}
	
	[System.Serializable]
	internal sealed class OrientItemToolGenerator : Boo.Lang.GenericGenerator<object>
	{
		internal ExamineObject examineObject;
		
		internal PlayerManager self;
		
		public OrientItemToolGenerator( ExamineObject eo, PlayerManager self_ )
		{
			examineObject = eo;
			self = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new PlayerManager.OrientItemToolGenerator.OrientItemToolEnumerator( examineObject, self );
		}
		
		[System.Serializable]
		internal sealed class OrientItemToolEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal Transform itemTransform;
			
			internal ItemTool itemTool;
			
			internal Rigidbody itemRigidbody;
			
			internal InventoryItem inventoryItem;
			
			internal Renderer itemRenderer;
			
			internal float duration;
			
			internal float startTime;
			
			internal float elapsed;
			
			internal float progress;
			
			internal string itemName;
			
			internal Transform placement;
			
			internal Vector3 startPosition;
			
			internal Vector3 targetPosition;
			
			internal Quaternion startRotation;
			
			internal Quaternion targetRotation;
			
			internal ExamineObject examineObject;
			
			internal PlayerManager self;
			
			public OrientItemToolEnumerator( ExamineObject eo, PlayerManager self_ )
			{
				examineObject = eo;
				self = self_;
			}
			
			public override bool MoveNext()
			{
				switch ( _state )
				{
					case 1:
					{
						return false;
					}
					case 2:
					{
						return Animate();
					}
				}
				// Stays true until Animate has recorded the final pose.
				self.isOrientingItem = true;
				self.playerImageEffects.HandleOrientExamineObject();
				itemTransform = examineObject.GetTransform();
				itemTool = examineObject.GetItemTool();
				itemRigidbody = examineObject.GetRigidbody();
				inventoryItem = examineObject.GetInventoryItem();
				itemRenderer = examineObject.GetRenderer();
				examineObject.SetOriented( false );
				itemRigidbody.isKinematic = true;
				// Resets tool positions before reparenting so the new tool starts from a known
				// pose.
				self.ResetPlayerItemToolsPosition();
				self.playerInventory.SetInventoryItemParent( inventoryItem );
				self.headbobber.HandleOrientItem();
				duration = self.PickObjEquippedDuration;
				startTime = Time.time;
				elapsed = Time.time - startTime;
				progress = 0f;
				itemName = itemTransform.name;
				placement = null;
				// Same prefix scheme, with a reach per tool: Hammer, HackingDevice and HandFlare
				// 1.25; IonEmulsifier and MonkeyWrench 1.5; Hacksaw, ElectricSpanner and
				// ScrapShield 2; PowerSledge 5. The tests run in order, so a name takes the first
				// listed prefix it starts with.
				if ( itemName.StartsWith( "Hammer" ) )
				{
					placement = self.HammerPlacement;
					self.hammerCollider.enabled = true;
					self.itemRaycastForwardDistanceModifier = 1.25f;
				}
				else 
				{
					if ( itemName.StartsWith( "Hacksaw" ) )
					{
						placement = self.HacksawPlacement;
						self.hacksawCollider.enabled = true;
						self.itemRaycastForwardDistanceModifier = 2f;
					}
					else 
					{
						if ( itemName.StartsWith( "HackingDevice" ) )
						{
							placement = self.HackingDevicePlacement;
							self.hackingDeviceCollider.enabled = true;
							self.itemRaycastForwardDistanceModifier = 1.25f;
						}
						else 
						{
							if ( itemName.StartsWith( "IonEmulsifier" ) )
							{
								placement = self.IonEmulsifierPlacement;
								self.ionEmulsifierCollider.enabled = true;
								self.itemRaycastForwardDistanceModifier = 1.5f;
							}
							else 
							{
								if ( itemName.StartsWith( "MonkeyWrench" ) )
								{
									placement = self.MonkeyWrenchPlacement;
									self.monkeyWrenchCollider.enabled = true;
									self.itemRaycastForwardDistanceModifier = 1.5f;
								}
								else 
								{
									if ( itemName.StartsWith( "HandFlare" ) )
									{
										placement = self.HandFlarePlacement;
										self.handFlareCollider.enabled = true;
										self.itemRaycastForwardDistanceModifier = 1.25f;
									}
									else 
									{
										if ( itemName.StartsWith( "ElectricSpanner" ) )
										{
											placement = self.ElectricSpannerPlacement;
											self.electricSpannerCollider.enabled = true;
											self.itemRaycastForwardDistanceModifier = 2f;
										}
										else 
										{
											if ( itemName.StartsWith( "IonDrill" ) )
											{
												// Uses the centre targeting placement and a long
												// reach of 20, unlike the close-range tools.
												placement = self.CenterTargeting;
												self.centerTargetingCollider.enabled = true;
												self.itemRaycastForwardDistanceModifier = 20f;
											}
											else 
											{
												if ( itemName.StartsWith( "PowerSledge" ) )
												{
													placement = self.PowerSledgePlacement;
													self.powerSledgeCollider.enabled = true;
													self.itemRaycastForwardDistanceModifier = 5f;
												}
												else 
												{
													if ( itemName.StartsWith( "ScrapShield" ) )
													{
														placement = self.ScrapShieldPlacement;
														self.scrapShieldCollider.enabled = true;
														self.itemRaycastForwardDistanceModifier = 2f;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				startPosition = itemTransform.localPosition;
				// Same rule as for shooters: the transform name must start with one of the listed
				// prefixes or placement is null here.
				targetPosition = placement.localPosition;
				startRotation = itemTransform.localRotation;
				targetRotation = placement.localRotation;
				return Animate();
			}
			
			/// <summary>
			/// Same loop as the shooter version, using the elapsed and duration values set in
			/// MoveNext. When done, it records the reached pose on the ItemTool.
			/// </summary>
			private bool Animate()
			{
				if ( elapsed < duration )
				{
					elapsed = Time.time - startTime;
					progress = elapsed / duration;
					// Linear progress here, not the smoothstep used for shooters. Slerp and Lerp
					// both clamp t, so overshoot on the last frame lands on the placement.
					itemTransform.localRotation = Quaternion.Slerp( startRotation, targetRotation, progress );
					itemTransform.localPosition = Vector3.Lerp( startPosition, targetPosition, progress );
					return YieldDefault(2);
				}
				// The hold position on PlayerManager is shared, so it replaces the one left by any
				// earlier orient.
				self.examineObjectHoldLocalPosition = itemTransform.localPosition;
				itemTool.SetEquippedLocalPosition( self.examineObjectHoldLocalPosition );
				itemTool.SetEquippedLocalRotation( itemTransform.localRotation );
				itemRenderer.castShadows = false;
				examineObject.SetOriented( true );
				if ( self.playerUI.IsShowing() )
				{
					self.playerUI.Hide();
				}
				self.audioManager.MoveToLowPassFilterLayer( examineObject.GetCullee(), LowPassFilterLayer.Player );
				self.isOrientingItem = false;
				YieldDefault(1);
				return false;
			}
		}
	}
	
	[System.Serializable]
	internal sealed partial class HandleUIActionGenerator : Boo.Lang.GenericGenerator<Coroutine>
	{
		internal UIAction action;
		
		internal PlayerManager self;
		
		public HandleUIActionGenerator( UIAction action, PlayerManager self_ )
		{
			this.action = action;
			self = self_;
		}
		
		/// <summary>
		/// Each enumeration starts a fresh HandleUIActionEnumerator for the same action.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator()
		{
			return new PlayerManager.HandleUIActionGenerator.HandleUIActionEnumerator( action, self );
		}
		
		[System.Serializable]
		internal sealed partial class HandleUIActionEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
		{
			internal Ray ray;
			
			internal KeyOption keyOption;
			
			internal Activatable activatable;
			
			internal bool jre;
			
			internal bool jrf;
			
			internal CyririxFacilityJoystick cyririxFacilityJoystick;
			
			internal Transform newExamine;
			
			internal UIAction action;
			
			internal PlayerManager self;
			
			public HandleUIActionEnumerator( UIAction action, PlayerManager self_ )
			{
				this.action = action;
				self = self_;
			}
			
			/// <summary>
			/// Lazily created iterator over PlayerManager.HandleUIAction, which holds the sequence
			/// this wrapper forwards.
			/// </summary>
			private System.Collections.IEnumerator steps;
			
			/// <summary>
			/// Creates the inner sequence on the first call, then relays its steps one per call.
			/// </summary>
			public override bool MoveNext()
			{
				if ( steps == null ) steps = self.HandleUIAction( action );
				// A step whose value is not a Coroutine is forwarded as null. When the inner
				// sequence ends, the state becomes 1 and false is returned.
				if ( steps.MoveNext() ) return Yield( 2, steps.Current as Coroutine );
				YieldDefault( 1 );
				return false;
			}
		}
	}
}
