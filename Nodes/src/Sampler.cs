/*
 * Lays out a 290-byte profile block. It holds a gain parameter, three two-byte word parameters at
 * 261, 265 and 269, and a one-byte signed mode at 289. The word parameters share one LinearMapper.
 * The constructor also adds two conditional sample-table bindings whose layout the mode selects.
 */
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes {
 public class Sampler : ScaledCurveProfile {
  public Sampler()
  {LinearMapper mapper= new LinearMapper(0, 4);
   AddParameter(ParameterCatalog.Gain, 0, 256, 1, mapper, 1);
   LinearMapper wordMapper= new LinearMapper(0, 43690, 0, 65535);
   TypedValue ratio= ParameterCatalog.Ratio;
   int ratioAddress= 261, ratioSize= 2;
   LinearMapper ratioMapper= wordMapper;
   double[] ratioDefaults= new double[2]{1000, 1000};
   AddParameter(ratio, ratioAddress, ratioSize, ratioMapper, ResizeToValueCount(ratioDefaults));
   TypedValue threshold= ParameterCatalog.Threshold;
   int thresholdAddress= 265, thresholdSize= 2;
   LinearMapper thresholdMapper= wordMapper;
   double[] thresholdDefaults= new double[2]{2000, 2000};
   AddParameter(threshold, thresholdAddress, thresholdSize, thresholdMapper, ResizeToValueCount(thresholdDefaults));
   TypedValue timeout= ParameterCatalog.Timeout;
   int timeoutAddress= 269, timeoutSize= 2;
   LinearMapper timeoutMapper= wordMapper;
   double[] timeoutDefaults= new double[2]{1500, 1500};
   AddParameter(timeout, timeoutAddress, timeoutSize, timeoutMapper, ResizeToValueCount(timeoutDefaults));
   TypedValue mode= ParameterCatalog.Default;
   int modeAddress= 289, modeSize= 1;
   // The returned SignedBinding becomes the selector that both conditional bindings consult when
   // reading.
   SignedBinding selector= AddParameter(mode, 0, modeAddress, modeSize, null, 0);
   // Index 0 has secondHalf false and index 1 true. Since invert is set, their alternate halves
   // start at 128 and 0 respectively, and both read the mode from Slot(Default, 0) when writing.
   for(int index= 0; index<2; index++)
    AddBinding(ParameterCatalog.Unknown, index, new ConditionalBinding(0, index!=0, true, selector, new Slot(ParameterCatalog.Default, 0)));}
  /// <summary>
  /// Fixed for every pair, reaching up to the mode byte at 289.
  /// </summary>
  public override int GetBlockSize(BytePair pair)
  {return 290;}
  public override byte FormatVersion {get {return 5;}}
  public override string Title {get {
   return PortUtilities.DecodeStringB(1081917144);}}
  internal static double ParseNumber(string text, int key1, int key2)
  {return double.Parse(text);}
 }
}
