/*
 * Turns the stream of Windows Installer messages into one 0-to-1 value exposed as Progress.
 * ProcessMessage sends progress-type messages to ProcessProgressMessage, which parses their
 * numeric fields, while ActionData and ActionStart messages step or disable per-action counting;
 * each change to the count ends in UpdateProgress. The range is split into weighted phases, one
 * per reset message. Reset clears the upgrade flag too, so AsUpgrade must come after it and before
 * the first reset message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Msi
{
    internal class InstallerProgress
    {
        private int _total;
        private int _completed;
        private double _progress;

        private int _step;
        private int _phase;

        /// <summary>
        /// Weights are looked up by the phase counter after it is incremented, so the first reset
        /// message reads key 1. Both tables sum to 1.0 (0.2+0.8 and 0.1+0.1+0.38+0.04+0.38). A
        /// phase with no key gets weight 0, so progress holds at the sum reached so far.
        /// </summary>
        private static readonly Dictionary<int, double> RegularWeighByPhase = new Dictionary<int, double>
        {
            [1] = 0.2,
            [2] = 0.8
        };

        private static readonly Dictionary<int, double> UpgradeWeighByPhase = new Dictionary<int, double>
        {
            [1] = 0.1,
            [2] = 0.1,
            [3] = 0.38,
            [4] = 0.04,
            [5] = 0.38
        };

        /// <summary>
        /// The current phase fills its weight as _completed approaches _total, on top of the summed
        /// weights of the finished phases.
        /// </summary>
        private double _currentPhaseWeight;
        private double _processedPhaseTotalWeight;

        private bool _moveForward;

        private bool _enableActionData;

        private bool _isUpgrade;

        public double Progress => _progress;
        public bool IsUpgrade => _isUpgrade;

        public void AsUpgrade()
        {
            _isUpgrade = true;
        }

        public void ProcessMessage(Interop.MsiInstallMessage messageType, string message)
        {
            switch (messageType)
            {
                // Only counted after a type 1 progress message turned stepping on; each message
                // moves _completed by that message's step size in the phase's direction.
                case Interop.MsiInstallMessage.ActionData:
                    {
                        if (!_enableActionData)
                        {
                            return;
                        }

                        if (_moveForward)
                        {
                            _completed += _step;
                        }
                        else
                        {
                            _completed -= _step;
                        }
                        UpdateProgress();
                        break;
                    }
                // Both paths leave stepping off, so ActionData counts again only after another
                // type 1 message.
                case Interop.MsiInstallMessage.ActionStart:
                    {
                        if (!_enableActionData)
                        {
                            return;
                        }
                        _enableActionData = false;
                        break;
                    }
                case Interop.MsiInstallMessage.Progress:
                    ProcessProgressMessage(message);
                    break;
            }
        }

        public void Reset()
        {
            _total = 0;
            _completed = 0;
            _progress = 0;

            _step = 0;
            _phase = 0;
            _currentPhaseWeight = 0.0;
            _processedPhaseTotalWeight = 0.0;

            _moveForward = false;

            _enableActionData = false;

            _isUpgrade = false;
        }

        /// <summary>
        /// Rewinds the value to zero in 5000 even steps and invokes callback after each one. The
        /// current Progress becomes the phase weight with nothing counted as processed. For
        /// example, with Progress 0.6, after 2500 iterations the value is 0.6 * 2500 / 5000 = 0.3.
        /// </summary>
        public void RollbackProgress(Action callback)
        {
            _phase++;
            _total = 5000;
            _completed = _total;
            _moveForward = false;

            _processedPhaseTotalWeight = 0.0;
            _currentPhaseWeight = Progress;

            for (int i = 0; i < _total; i++)
            {
                _completed--;
                UpdateProgress();
                callback();
            }
        }

        /// <summary>
        /// Missing or non-numeric fields read as 0.
        /// </summary>
        private static int GetInt(string[] progressItems, int index)
        {
            if (progressItems.Length <= index)
            {
                return 0;
            }
            if (!int.TryParse(progressItems[index], out int value))
            {
                return 0;
            }
            return value;
        }

        private void ProcessProgressMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            // Tokens containing ':' are dropped, so "1: 0 2: 1000 3: 0 4: 0" becomes the values 0,
            // 1000, 0, 0, indexed from 0.
            var progressItems = message.Trim().Split(' ').Where(item => !item.Contains(':')).ToArray();

            int itemCount = progressItems.Length;

            int messageType = GetInt(progressItems, 0);

            switch (messageType)
            {
                // Type 0 starts a new phase. The second value is the tick total, and a third value
                // of 0 means counting forward.
                case 0:
                    {
                        if (itemCount < 4)
                        {
                            return;
                        }

                        _phase++;
                        _total = GetInt(progressItems, 1);
                        _moveForward = GetInt(progressItems, 2) == 0;

                        if (_moveForward)
                        {
                            // The previous phase's full weight is added before the new phase's
                            // weight is looked up.
                            _processedPhaseTotalWeight += _currentPhaseWeight;
                            if (_isUpgrade)
                            {
                                _currentPhaseWeight = UpgradeWeighByPhase.TryGetValue(_phase, out var weight) ? weight : 0.0;
                            }
                            else
                            {
                                _currentPhaseWeight = RegularWeighByPhase.TryGetValue(_phase, out var weight) ? weight : 0.0;
                            }
                            _completed = 0;
                        }
                        else
                        {
                            // Moving backward freezes the current value as the phase weight and
                            // starts _completed full, so subtracted ticks shrink the value from
                            // where it stood toward zero.
                            _currentPhaseWeight = Progress;
                            _processedPhaseTotalWeight = 0.0;
                            _completed = _total;
                        }

                        _enableActionData = false;
                        UpdateProgress();
                    }
                    break;
                case 1:
                    {
                        if (itemCount < 3)
                        {
                            return;
                        }

                        // Type 1 sets the ticks per ActionData message, but only when its third
                        // value is nonzero.
                        bool enableMessage = GetInt(progressItems, 2) != 0;
                        if (!enableMessage)
                        {
                            _enableActionData = false;
                            return;
                        }

                        _enableActionData = true;
                        _step = GetInt(progressItems, 1);
                    }
                    break;
                case 2:
                    {
                        // Ticks are ignored until a type 0 message has set a nonzero total.
                        if (itemCount < 2 || _total == 0)
                        {
                            return;
                        }

                        if (_moveForward)
                        {
                            _completed += GetInt(progressItems, 1);
                        }
                        else
                        {
                            _completed -= GetInt(progressItems, 1);
                        }
                        UpdateProgress();
                    }
                    break;
                case 3:
                    // Only enlarges the total; the value is recalculated on the next update.
                    _total += GetInt(progressItems, 1);
                    break;
            }
        }

        private void UpdateProgress()
        {
            if (_total > 0)
            {
                // The count is capped at the total. For example, 0.2 processed with weight 0.8 and
                // 250 of 1000 ticks gives 0.2 + 0.8 * 0.25 = 0.4.
                _progress = _processedPhaseTotalWeight + _currentPhaseWeight * Math.Min(_completed, _total) / _total;
            }
            else
            {
                _progress = _processedPhaseTotalWeight + _currentPhaseWeight;
            }
        }
    }
}
