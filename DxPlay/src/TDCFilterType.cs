/*
 * Lists the audio filter types as consecutive values, starting with ftNone at zero.
 */
namespace DxPlay
{
    public enum TDCFilterType  // DShow filter type
    {
        ftNone,
        ftAmplify,
        ftBandPass,
        ftChannelOrder,
        ftCompressor,
        ftDownMix,
        ftDynamicAmplify,
        ftEchoDelay,
        ftEqualizer,
        ftFlanger,
        ftHighPass,
        ftLowPass,
        ftNotch,
        ftPhaseInvert,
        ftPhaser,
        ftPitchScale,
        ftPitchShift,
        ftSound3D,
        ftTempo,
        ftTrebleEnhancer,
        ftTrueBass,
        /// <summary>
        /// The ftDMO entries form one block of DirectX Media Object effects, running from chorus to
        /// waves reverb.
        /// </summary>
        ftDMOChorus,
        ftDMOCompressor,
        ftDMODistortion,
        ftDMOEcho,
        ftDMOFlanger,
        ftDMOGargle,
        ftDMOI3DL2Reverb,
        ftDMOParamEQ,
        ftDMOWavesReverb,
        /// <summary>
        /// Values are positional, so inserting any entry above this one shifts its number.
        /// </summary>
        ftParametricEQ
    }
}
