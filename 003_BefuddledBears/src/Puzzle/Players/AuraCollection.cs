/*
 * Tracks the timed power-up auras on one puzzle player and keeps their combined effects in running
 * totals. Auras are stored by ID and by their settings' UniqueKey, so at most one aura per key is
 * active. TryAddAura decides whether to restart, replace or refuse. Adding an aura folds its stat
 * additions, colour multipliers and special flags into StatAdditions, ColorBonuses and Specials,
 * and removing it undoes them. The order list keeps auras sorted by time left. CheckForRemoves
 * updates each aura, charges its resource drain and drops auras that have expired or can no longer
 * be paid for.
 */
using System.Collections.Generic;
using BefuddledBearsSettings;
namespace BefuddledBears.Puzzle.Players
{
    class AuraCollection
    {
        /// <summary>
        /// ID of the aura with the highest Important value, or -1 when no aura has a value above
        /// zero.
        /// </summary>
        public int ImportantAura 
        {
            get;
            private set;
        }

        /// <summary>
        /// Aura IDs sorted by ascending TimeLeft, with persistent auras appended at the end. The
        /// positions used by the indexer and AuraByIndex come from this list.
        /// </summary>
        private List<int> order;
        
        private Dictionary<int, Aura> byID;
        private Dictionary<int, Aura> byKey;

        public int[] StatAdditions;
        public float[] ColorBonuses;
        public SettingsAuraSpecial Specials;

        private ScenePuzzle scene;
        private int pindex;



        /// <summary>
        /// The Important value of ImportantAura. It is reset to 0 when that aura is removed, so the
        /// rescan starts fresh.
        /// </summary>
        private int highImportance;

        public int Count
        {
            get 
            {
                return order.Count;
            }
        }

        /// <summary>
        /// This class only ever sets it to true, on every add and every remove.
        /// </summary>
        public bool NeedsCheck
        {
            get;
            set;
        }

        public Aura this[int index]
        {
            get 
            {
                // An out-of-range index returns null here, whereas AuraByIndex throws.
                if (index >= 0 && index < Count)
                {
                    return AuraByIndex(index);
                }
                else
                {
                    return null;
                }
            }
        }

        public AuraCollection(ScenePuzzle scene, int pindex)
        {
            this.scene = scene;
            this.pindex = pindex;
            
            byID = new Dictionary<int, Aura>();
            byKey = new Dictionary<int, Aura>();
            order = new List<int>();

            StatAdditions = new int[5];
            // Colour bonuses are multipliers, so they start at 1 and each aura multiplies into
            // them. Stat additions start at 0 and are summed.
            ColorBonuses = new float[4] { 1f, 1f, 1f, 1f };
            Specials = SettingsAuraSpecial.None;
            ImportantAura = -1;
            
        }

        /// <summary>
        /// Adds an aura if there isn't one of the same type already on.
        /// If there is, the existing aura is restarted.
        /// </summary>
        public bool TryAddAura(int id)
        {
            bool added = false;
            // A repeat of the same aura counts as a successful add. Its timer is restarted, it is
            // re-sorted, and the power-up is recorded again.
            if (byID.ContainsKey(id))
            {
                //the aura already exists on this player
                RestartAura(id);
                
                added = true;
            }
            else
            {
                SettingsAura setting = scene.DataManager.AuraSettings[id];

                //no aura of this ID exists.
                //try and retrieve one of the same key (unique, not stackable)
                if (byKey.ContainsKey(setting.UniqueKey))
                {
                    int existingID = byKey[setting.UniqueKey].AuraID;
                    // Only a strictly higher priority on the existing aura blocks the new one. On
                    // a tie, the new aura replaces the old.
                    if (scene.DataManager.AuraSettings[existingID].OverwritePriority > setting.OverwritePriority)
                    {
                        //a higher overwrite priority already exists, 
                        //don't let the new aura added.
                        added = false;
                    }
                    else
                    {
                        RemoveAura(existingID);
                        AddAura(id);

                        added = true;
                    }
                }
                else
                {
                    //nothing by that key. Safe to add.
                    AddAura(id);
                    added = true;
                }
            }


            // Every successful add, including a restart, is recorded as a power-up for this
            // player.
            if (added)
            {
                scene.RecordsKeeper.RecordPowerup(pindex);
            }
            
            return added;
        }

        private void AddAura(int id)
        {
            Aura aura = Aura.Retrieve(scene.DataManager);
            aura.Set(id);
            byID[id] = aura;
            byKey[scene.DataManager.AuraSettings[id].UniqueKey] = aura;

            SettingsAura setting = aura.Settings;

            //adjust the stats up for this aura
            for (int i = 0; i < StatAdditions.Length; i++)
            {
                StatAdditions[i] += setting.StatAdds[i];
            }

            for (int i = 0; i < ColorBonuses.Length; i++)
            {
                ColorBonuses[i] *= setting.ColorBonuses[i];
            }

            Specials |= setting.Special;

            CheckImportance(aura);

            PlaceInOrder(aura);

            NeedsCheck = true;
        }

        public void RemoveAura(int id)
        {
            //retrieve the aura of that ID
            Aura aura = byID[id];
            SettingsAura setting = aura.Settings;

            //adjust stat down for this.
            for (int i = 0; i < StatAdditions.Length; i++)
            {
                StatAdditions[i] -= setting.StatAdds[i];
            }
            for (int i = 0; i < ColorBonuses.Length; i++)
            {
                // Dividing reverses the multiply in AddAura. For example, a bonus of 1.5 turns 1.2
                // into 1.8 on add and back into 1.2 on remove.
                ColorBonuses[i] /= setting.ColorBonuses[i];
            }

            Specials &= (~setting.Special);

            //check if important
            if (ImportantAura == id)
            {
                //refind the most important aura
                highImportance = 0;
                ImportantAura = -1;
                // Rescans the remaining auras so that ImportantAura again points at the highest
                // Important value, or at -1 if none exceeds zero.
                foreach (Aura act in byID.Values)
                {
                    if (act.AuraID != id)
                    {
                        CheckImportance(act);
                    }
                }
            }

            order.Remove(id);
            byID.Remove(id);
            byKey.Remove(scene.DataManager.AuraSettings[aura.AuraID].UniqueKey);

            aura.Deactivate();
            NeedsCheck = true;
        }

        private void CheckImportance(Aura aura)
        {
            if (aura.Settings.Important > highImportance)
            {
                ImportantAura = aura.AuraID;
                highImportance = aura.Settings.Important;
            }

        }

        public void RemoveAuraIfPresent(int id)
        {
            if (HasAura(id))
            {
                RemoveAura(id);
            }
        }

        /// <summary>
        /// Removes at most one aura: the first one, in dictionary enumeration order, whose flags
        /// include every bit of hasSpec.
        /// </summary>
        public void RemoveBySpecial(SettingsAuraSpecial hasSpec)
        {
            int removeID = -1;

            foreach (Aura act in byID.Values)
            {
                if ((act.Settings.Special & hasSpec) == hasSpec)
                {
                    removeID = act.AuraID;
                    break;
                }
            }
            if (removeID >= 0)
            {
                RemoveAura(removeID);
            }
        }

        public bool HasAura(int id)
        {
            return byID.ContainsKey(id);
        }

        public void RestartAura(int id)
        {
            // The ID must be present, as TryAddAura checks first; otherwise the dictionary lookup
            // throws.
            Aura act = byID[id];
            act.Restart();
            //shove to the front. right now because all powerup durations are the same, its always
            //shoving to the end, but i doubt it'd be the same for future characters/stages
            order.Remove(id);
            PlaceInOrder(act);
        }

        private void PlaceInOrder(Aura aura)
        {
            // Keeps non-persistent IDs sorted by ascending TimeLeft. Example: with TimeLeft values
            // [2, 5, 9] and a new aura at 6, 6 is not below 2. The backward scan fails at 9 and
            // stops at 5, so the new ID is inserted at index 2, giving [2, 5, 6, 9]. The scan
            // always succeeds by index 0, because the earlier branch has already ruled out a
            // smaller time.
            if (order.Count == 0)
            {
                order.Add(aura.AuraID);
            }
            else if (aura.Persistent)
            {
                order.Add(aura.AuraID); //needs to go on the end.
            }
            else if (aura.TimeLeft < byID[order[0]].TimeLeft)
            {
                order.Insert(0, aura.AuraID);
            }
            else
            {
                for (int j = order.Count - 1; j >= 0; j--)
                {
                    if (aura.TimeLeft >= byID[order[j]].TimeLeft)
                    {
                        order.Insert(j + 1, aura.AuraID);
                        break;
                    }
                }
            }
        }

        public Aura AuraByID(int id)
        {
            return byID[id];
        }

        public Aura AuraByIndex(int index)
        {
            return byID[order[index]];
        }

        internal void CheckForRemoves(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // While the NoDrain special is active, no aura costs resources this frame.
            bool drainZero = (Specials & SettingsAuraSpecial.NoDrain) == SettingsAuraSpecial.NoDrain;
            // The loop walks backward because RemoveAura deletes the current entry from order,
            // which would shift later indices in a forward loop.
            for (int i = order.Count - 1; i >= 0; i--)
            {
                Aura aura = byID[order[i]];
                aura.Update(gameTime);

                bool shouldRemove = aura.IsCooldownCompleted();
                SettingsAura settings = aura.Settings;
                if (!drainZero && settings.PowerDrain != null)
                {
                    //we gotta use up some resource upkeep.
                    for (int j = 0; j < settings.PowerDrain.Length; j++)
                    {
                        if (settings.PowerDrain[j] > 0)
                        {
                            // Drain is a per-second rate, so a drain of 0.5 with a 0.016-second
                            // frame costs 0.008.
                            float amt = settings.PowerDrain[j] * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            // If the resource cannot cover this frame's cost, the aura is marked
                            // for removal. The amount is still taken, which Take limits to what
                            // remains. Only costs that can be paid are recorded.
                            if (scene.Players[pindex].Resources[j].Current < amt)
                            {
                                shouldRemove = true;
                            }
                            else 
                            {
                                scene.RecordsKeeper.RecordResourceUse(pindex, j, amt);
                            }

                            scene.Players[pindex].Resources[j].Take(amt);
                            
                        }
                    }
                }

                if (shouldRemove)
                {
                    RemoveAura(order[i]);
                }
            }
        }
    }
}
