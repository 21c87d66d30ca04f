/*
 * Reads one wave's settings from an XML node in the constructor and exposes them through read-only
 * properties. The per-mini-wave animal range is capped at the stampede maximum passed in. An
 * optional named target animal table is looked up through the mission table reader's animal table
 * manager.
 */
using System.Xml;

public class GrMissionWaveData {

	    public uint mMinAnimalsPerMiniWave;
	    public uint mMaxAnimalsPerMiniWave;
	    public uint mTotalAnimalsPerWave;
	    public uint mSoftCurrencyReward;
		public uint mInitialWavetime;
		public uint mPointsToComplete;
	
    	private float mHealthMultiplier;
		private float mAnimalRunSpeed;
		private GrAnimalTables mTargetAnimalTable;
		
	    public GrMissionWaveData(XmlNode node, uint maxStampedeAnimals) {
                GrXml.getUintRange(node, "animals_per_Mini_wave", out mMinAnimalsPerMiniWave, out mMaxAnimalsPerMiniWave);
                // Each end is clamped on its own, so a range of 3 to 12 with a cap of 8 becomes 3
                // to 8.
                if(mMinAnimalsPerMiniWave > maxStampedeAnimals) {
                    mMinAnimalsPerMiniWave = maxStampedeAnimals;
                }
                if(mMaxAnimalsPerMiniWave > maxStampedeAnimals) {
                    mMaxAnimalsPerMiniWave = maxStampedeAnimals;
                }
                // When no total is given, it defaults to the capped mini-wave maximum, so a single
                // full mini-wave can make up the whole wave.
                mTotalAnimalsPerWave = GrXml.getUint(node, "total_animals_per_wave", mMaxAnimalsPerMiniWave);
				mInitialWavetime = GrXml.getUint(node, "initial_wave_time", 10); 		
                mHealthMultiplier = GrXml.getFloat(node, "health_multiplier", 1.0f);
				mAnimalRunSpeed = GrXml.getFloat(node, "animal_run_speed", 1.0f);
	            mSoftCurrencyReward = GrXml.getUint(node, "soft_currency_reward", 0u);
				mPointsToComplete = GrXml.getUint(node, "complete_points", 30);
                string targetAnimalTable = GrXml.getString(node, "target_animal_table", null);
                if(!string.IsNullOrEmpty(targetAnimalTable)) {
                    mTargetAnimalTable = GrSingleton<GrMissionTableReader>.instance.getAnimalTableManager().getTargetAnimalTable(targetAnimalTable);
                    // A name that does not resolve only logs an error, and targetTable then
                    // returns null.
                    if(mTargetAnimalTable == null) {
                        GrDebug.error("Wave : target animal table '" + targetAnimalTable + "' not found.");
                    }
                }
        }
	
		public GrAnimalTables targetTable {
			get { return mTargetAnimalTable; }
		}
	
        public int animalsPerMiniWave {
	        // A new random count is drawn on every read, so two reads in a row can differ; the
	        // bounds are the clamped minimum and maximum.
	        get { return GrSingleton<GrRandom>.instance.getInt((int)mMinAnimalsPerMiniWave, (int)mMaxAnimalsPerMiniWave); }
        }
           
        public uint totalAnimalsPerWave { 
		    get { return mTotalAnimalsPerWave; }
        }
	
        public uint softCurrencyReward {
	        get { return mSoftCurrencyReward; }
        }
		
    	public uint pointsToComplete {
	   		get { return mPointsToComplete; }
		}
	
		/// <summary>
		/// Stored as uint and widened to float on return.
		/// </summary>
		public float initialWavetime {
			get { return  mInitialWavetime; }
		}
		
        public float healthMultiplier {
            get { return mHealthMultiplier; }
        }

        public float animalRunSpeed {
            get { return mAnimalRunSpeed; }
        }
    }
