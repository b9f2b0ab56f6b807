/*
 * Combines per-stage upload progress into one 0–100 value for binding. Each tracked stage owns a
 * share of the total equal to its weight. Report drops untracked stages and updates state inside a
 * dispatcher callback, where a change of stage moves the starting offset forward.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons;
using pmpc.appcatbroker.sdk.Models;

namespace SelraTix.Toolbox.UI.PMPC;

internal partial class PMPCUploadProgress : ObservableObject, IProgress<UploadProgress>
{
    private readonly IUIDispatcher _uiDispatcher;
#pragma warning disable MVVMTK0034
    [ObservableProperty]
    private double _value;
#pragma warning restore MVVMTK0034
    private double _valueEnteringStage;
    private UploadStage? _stage;
    private int _stageWeight;

    /// <summary>
    /// The weight given to each <see cref="UploadStage"/> in the overall progress. All weights must total 100.
    /// </summary>
    private static readonly ImmutableDictionary<UploadStage, int> ProgressWeightByStage = new Dictionary<UploadStage, int>
    {
        [UploadStage.GetDownloadMetadata] = 10,
        [UploadStage.UploadFileToPartner] = 90,
    }.ToImmutableDictionary();

    public PMPCUploadProgress(IUIDispatcher uiDispatcher)
    {
        _uiDispatcher = uiDispatcher;
    }

    public void Report(UploadProgress progress)
    {
        // Ignore stages we don't care about
        if (!ProgressWeightByStage.ContainsKey(progress.Stage))
        {
            return;
        }

        _uiDispatcher.EnqueueAsync(() =>
        {
            if (_stage != progress.Stage)
            {
                _stage = progress.Stage;
                // On a stage change, the previous stage's full weight is added, even if that stage
                // never reported 100%.
                _valueEnteringStage += _stageWeight;
                ProgressWeightByStage.TryGetValue(progress.Stage, out _stageWeight);
            }

            // With metadata done (10) and the file upload at 50%, this gives 10 + 50 * 90 / 100 =
            // 55.
            Value = _valueEnteringStage + progress.OverallPercentComplete * _stageWeight / 100d;
        });
    }

    /// <summary>
    /// A null stage makes the next report count as a new stage, so the following upload starts
    /// again from zero.
    /// </summary>
    public void Reset()
    {
        Value = 0;
        _valueEnteringStage = 0;
        _stage = null;
        _stageWeight = 0;
    }
}
