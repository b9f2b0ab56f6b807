/*
 * Turns Windows Installer messages into one overall fraction from 0 to 1 for an install that runs
 * in numbered phases. Each Progress message of sub-type 0 starts a new phase with its own tick
 * total and direction. The phase's weight comes from the regular or the upgrade table, and the
 * weights of earlier forward phases are kept in _processedPhaseTotalWeight. Later tick reports
 * (sub-type 2) and ActionData messages move _completed, and UpdateProgress maps it to
 * _processedPhaseTotalWeight + _currentPhaseWeight × _completed/_total. AsUpgrade must be called
 * before the first phase starts for the upgrade weights to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Msi {
	internal class InstallerProgress {

		private int _total;
		private int _completed;
		private double _progress;
		private int _step;
		private int _phase;

		private double _currentPhaseWeight;
		private double _processedPhaseTotalWeight;
		private bool _moveForward;
		private bool _enableActionData;

		private bool _isUpgrade;

		public double Progress => _progress;

		public bool IsUpgrade => _isUpgrade;

		/// <summary>
		/// Keys are phase numbers from 1 and each table sums to 1.0; a phase with no entry gets
		/// weight 0, so progress stays where it is during it.
		/// </summary>
		private static readonly Dictionary<int, double> RegularWeighByPhase = new Dictionary<int, double> {
			{ 1, 0.20 },
			{ 2, 0.80 }
		};

		private static readonly Dictionary<int, double> UpgradeWeighByPhase = new Dictionary<int, double> {
			{ 1, 0.10 },
			{ 2, 0.10 },
			{ 3, 0.38 },
			{ 4, 0.04 },
			{ 5, 0.38 }
		};

		public void AsUpgrade() {
			_isUpgrade = true;
		}

		public void ProcessMessage( Interop.MsiInstallMessage messageType, string message ) {
			switch (messageType) {
				// An ActionStart while ActionData ticks are enabled turns them off again until the
				// next sub-type 1 message.
				case Interop.MsiInstallMessage.ActionStart: {
					if (_enableActionData) {
						_enableActionData = false;
						return;
					}
					break;
				}

				case Interop.MsiInstallMessage.ActionData: {
					if (!_enableActionData) {
						break;
					}
					// Each ActionData message moves the count by the step size set by the last
					// sub-type 1 message, in the direction of the current phase.
					if (_moveForward) {
						_completed += _step;
					} else {
						_completed -= _step;
					}

					UpdateProgress();
					break;
				}

				case Interop.MsiInstallMessage.Progress: {
					ProcessProgressMessage(message);
					break;
				}
			}
		}

		public void Reset() {
			_total = default;
			_completed = default;
			_progress = default;
			_step = default;
			_phase = default;
			_currentPhaseWeight = default;
			_processedPhaseTotalWeight = default;
			_moveForward = default;
			_enableActionData = default;
			_isUpgrade = default;
		}

		/// <summary>
		/// Counts the current progress down to zero in 5000 steps and calls callback after each
		/// one: the current progress becomes the phase weight and nothing is banked, so a progress
		/// of 0.6 reads 0.3 after 2500 steps.
		/// </summary>
		public void RollbackProgress(Action callback) {
			_phase++;
			_total = 5000;
			_completed = _total;
			_moveForward = false;
			_processedPhaseTotalWeight = 0;
			_currentPhaseWeight = Progress;

			for (var i = 0; i < _total; i++) {
				_completed--;
				UpdateProgress();
				callback();
			}
		}

		/// <summary>
		/// A missing or non-numeric field reads as 0.
		/// </summary>
		private static int GetInt(string[] progressItems, int index) {
			if (progressItems.Length <= index) {
				return 0;
			}

			if (!int.TryParse(progressItems[index], out var result)) {
				return 0;
			}

			return result;
		}

		private void ProcessProgressMessage(string message) {
			if (string.IsNullOrEmpty(message)) {
				return;
			}

			// Field labels such as "1:" are dropped and only the values are kept: "1: 0 2: 1000 3:
			// 0 4: 1" becomes "0","1000","0","1", and index 0 is the sub-type.
			var progressItems = message.Trim().Split(' ')
						   .Where(item => !item.Contains(':'))
						   .ToArray();
			var itemCount = progressItems.Length;
			var subMessageType = GetInt(progressItems, 0);

			switch (subMessageType) {
				case 0: {
					if (itemCount < 4) {
						break;
					}
					_phase++;
					_total = GetInt(progressItems, 1);
					_moveForward = GetInt(progressItems, 2) == 0;

					// Field 2 set to 0 means the phase moves forward; the previous phase's weight
					// is then counted as done. A backward phase instead counts the current
					// progress down from the total.
					if (_moveForward) {
						_processedPhaseTotalWeight += _currentPhaseWeight;
						if (_isUpgrade) {
							_currentPhaseWeight = UpgradeWeighByPhase.TryGetValue(_phase, out var weighByPhase) ? weighByPhase : 0;
						} else {
							_currentPhaseWeight = RegularWeighByPhase.TryGetValue(_phase, out var weighByPhase) ? weighByPhase : 0;
						}
						_completed = 0;
					} else {
						_currentPhaseWeight = Progress;
						_processedPhaseTotalWeight = 0;
						_completed = _total;
					}

					_enableActionData = false;
					UpdateProgress();
					break;
				}

				case 1: {
					if (itemCount < 3) {
						break;
					}

					// A nonzero field 2 turns on ActionData ticks with a step size from field 1;
					// zero turns them off.
					var enableActionData = GetInt(progressItems, 2) != 0;
					if (!enableActionData) {
						_enableActionData = false;
						return;
					}
					_enableActionData = true;
					_step = GetInt(progressItems, 1);

					break;
				}

				case 2: {
					// Tick reports are ignored until a phase has a nonzero total.
					if (itemCount < 2 || _total == 0) {
						break;
					}
					if (_moveForward) {
						_completed += GetInt(progressItems, 1);
					} else {
						_completed -= GetInt(progressItems, 1);
					}

					UpdateProgress();
					break;
				}

				case 3: {
					_total += GetInt(progressItems, 1);
					break;
				}
			}
		}

		private void UpdateProgress() {
			// With no tick total, the phase counts as complete and its whole weight is added.
			if (_total <= 0) {
				_progress = _processedPhaseTotalWeight + _currentPhaseWeight;
				return;
			}

			// Math.Min keeps overshooting ticks from passing the phase weight: with 0.2 banked,
			// weight 0.8 and 250 of 1000 ticks done, progress is 0.2 + 0.8 × 0.25 = 0.4.
			_progress = _processedPhaseTotalWeight + _currentPhaseWeight * Math.Min(_completed, _total) / _total;
		}
	}
}
