/*
 * Forces garbage collections on a frame schedule read from two integer settings. update counts its
 * calls and runs a generation-0 optimized collection every GcOptmizedCollFreq calls and a full
 * collection every GcFullCollFreq calls. init must run first, once Main.instance.settings holds
 * those ids; until then update does nothing. debugPrint sends per-generation collection counts and
 * the heap size to the console as Memory messages.
 */
using System;

public class GrGarbage : GrSingleton<GrGarbage> 
{
    private GrSettingsInt mSettingOptimizedCollectionFrequency;
    private GrSettingsInt mSettingFullCollectionFrequency;
    
    private int mFullCollFrameCounter;
    private int mOptimizedCollFrameCounter;
    
    private bool mInitialised;
    
    public GrGarbage()
    {
        mInitialised = false;
    }

    public void init()
    {
        GrSettings settings = Main.instance.settings;
        
        mSettingOptimizedCollectionFrequency = settings.getInt("GcOptmizedCollFreq");
        mSettingFullCollectionFrequency = settings.getInt("GcFullCollFreq");
        
        mFullCollFrameCounter = 0;
        mOptimizedCollFrameCounter = 0;

        mInitialised = true;
    }
    
    public void update()
    {
        if (!mInitialised)
            return;

        // A frequency of zero or less turns this schedule off. Example: a value of 30 collects on
        // every 30th update, after which the counter restarts.
        if (mSettingOptimizedCollectionFrequency.value > 0) {

            ++mOptimizedCollFrameCounter;

            if (mOptimizedCollFrameCounter >= mSettingOptimizedCollectionFrequency.value) {
                
                // Optimized mode lets the runtime skip the collection if it judges that the time
                // is not right.
                GC.Collect(0, GCCollectionMode.Optimized);
                
                mOptimizedCollFrameCounter = 0;
            }
        }
        
        if (mSettingFullCollectionFrequency.value > 0) {
            
            ++mFullCollFrameCounter;

            if (mFullCollFrameCounter >= mSettingFullCollectionFrequency.value) {
                
                GC.Collect();
                
                mFullCollFrameCounter = 0;
            }
        }
    }

    public void collect()
    {
        GC.Collect();
    }
    
    public void debugPrint()
    {
        for (int generation = 0; generation <= GC.MaxGeneration; ++generation) {
            addMessage(string.Format("Collection Count {0} = {1}.", generation, GC.CollectionCount(generation)));
        }
        
        addMessage(string.Format("Max Generation = {0}.", GC.MaxGeneration));
        
        // Passing false reports the current heap size without forcing a collection first.
        uint totalMemory = (uint)GC.GetTotalMemory(false);
        float totalMegaBytes = (float)totalMemory / (1024.0f * 1024.0f);
        addMessage(string.Format("Total Memory = {0}B ({1}MB).", totalMemory, (float)totalMegaBytes));
    }

    private void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Memory, "GC: " + text);
    }

}
